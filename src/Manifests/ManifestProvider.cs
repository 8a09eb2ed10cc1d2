using Deployment.Resources;
using Deployment.Session;
using Providers4;

namespace Manifests
{
    /// <summary>
    /// Registers the provider named "manifest": the path names a manifest file whose root element
    /// holds one child element per entry, each naming a provider with its path and settings.
    /// </summary>
    [mr.ProviderAttribute]
    internal class ManifestProvider : yb.ProviderBase
    {
        public override string Name
        {
            get { return "manifest"; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameManifest; }
        }

        public override string DisplayName
        {
            get { return StringResources.ManifestProviderDescription; }
        }

        public override string SiteName
        {
            get { return "c:\\manifest.xml"; }
        }

        /// <summary>
        /// skipInvalid: entries that cannot be read are left out (the SkipInvalidSource rule)
        /// instead of failing the sync.
        /// </summary>
        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            return new ach.DeploymentSetting[] { new SkipManifest.SkipInvalidManifestSetting() };
        }

        protected override acp.ProviderBase Create(ProviderInfo info, DeploymentContext context)
        {
            return new ks.XmlConfigProvider(info, context, ks.XmlConfigProvider.CreateNavigator(info.Name), Name);
        }
    }
}
