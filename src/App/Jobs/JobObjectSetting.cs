/*
 * Declares the provider setting named dontUseJobObject, passing runCommand to the base constructor
 * as its second argument.
 */
using xe;

namespace App.Jobs
{
    class JobObjectSetting : oo.ProviderSettingBase
    {
        internal const string DontUseJobObjectName = "dontUseJobObject";

        public JobObjectSetting()
            : base(DontUseJobObjectName, "runCommand")
        {
        }
    }
}
