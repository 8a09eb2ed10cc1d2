using System;
using Deployment.Resources;
using Deployment.Session;
using Permissions;
using Providers4;

namespace CertStores
{
    /// <summary>
    /// Provider for the central certificate store's settings; it has no path of its own (the
    /// store's registry key is its key) and needs the server settings permission.
    /// </summary>
    [mr.ProviderAttribute]
    internal class CertStoreSettingsProviderFactory : yb.ProviderBase
    {
        public override string Name
        {
            get { return CertStoreSettings.CertStoreSettingsName; }
        }

        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.ServerSettings; }
        }

        protected override acp.ProviderBase Create(ProviderInfo info, DeploymentContext context)
        {
            return new CertStoreSettings(info, context);
        }

        public override string DisplayName
        {
            get { return StringResources.CertStoreSettingsProviderFactoryDescription; }
        }

        public override string SiteName
        {
            get { return String.Empty; }
        }

        public override string Description
        {
            get { return StringResources.CertStoreSettingsProviderFactoryFriendlyName; }
        }
    }
}
