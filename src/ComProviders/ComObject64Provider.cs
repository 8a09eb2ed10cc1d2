/*
 * Registry provider named comObject64 that works on keys beneath HKEY_CLASSES_ROOT\CLSID\ and
 * leaves the registry work to its base class.
 */
using Deployment.Session;
using Providers4;


namespace ComProviders
{
    internal sealed class ComObject64Provider : yk.RegistryProviderBase
    {
        public override string ProviderName
        {
            get { return ComObject64Name; }
        }

        public const string ComObject64Name = "comObject64";

        public ComObject64Provider(ProviderInfo contentSourceBase, DeploymentContext settings) : base(contentSourceBase, settings)
        {
        }

        protected override string RegistryRootPath
        {
            get { return "HKEY_CLASSES_ROOT\\CLSID\\"; }
        }

        /// <summary>
        /// Key paths pass through unchanged, so they are used exactly as given beneath
        /// RegistryRootPath.
        /// </summary>
        protected override string TranslateKeyPath(string keyPath)
        {
            return keyPath;
        }
    }
}
