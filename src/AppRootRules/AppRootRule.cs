/*
 * Declares a root-only provider setting named isAppRoot, passing dirPath as its second base
 * argument.
 */
using oo;

namespace AppRootRules
{
    internal class AppRootRule : ProviderSettingBase
    {
        internal const string IsAppRootAttributeName = "isAppRoot";

        public AppRootRule() : 
            base("isAppRoot", "dirPath") { }

        public override bool IsRootOnly 
        {
            get { return true; }
        }
    }
}
