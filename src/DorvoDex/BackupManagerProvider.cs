using Deployment.Resources;
using Deployment.Session;
using mr;
using Permissions;
using Providers4;

namespace DorvoDex
{
    /// <summary>
    /// The backupManager factory: its path is a site (with a backup's file name to restore or
    /// report on it) or, as a source, a manifest file to back up.
    /// </summary>
    [ProviderAttribute]
    internal class BackupManagerProvider : yb.ProviderBase
    {
        protected override acp.ProviderBase Create(ProviderInfo providerInfo, DeploymentContext context)
        {
            return new Deployment.Providers.BackupManager.BackupManagerProvider(providerInfo, context);
        }

        public override string Name
        {
            get { return Deployment.Providers.BackupManager.BackupManagerProvider.BackupManagerName; }
        }

        public override string DisplayName
        {
            get { return StringResources.BackupManagerProviderDescription; }
        }

        /// <summary>
        /// The settings the object provider reads: the connection string a restored database
        /// takes, and whether the newest backup is the one meant.
        /// </summary>
        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            return new ach.DeploymentSetting[] {
                new si.StringSetting("connectionString", Name),
                new oo.ProviderSettingBase("useLatest", Name, false)
            };
        }

        /// <summary>
        /// Like backupSettings, it works on this machine's sites.
        /// </summary>
        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.LocalProvider; }
        }
    }
}
