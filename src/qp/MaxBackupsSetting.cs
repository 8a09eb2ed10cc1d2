/*
 * Declares the numberOfBackups deployment setting for a provider, with an integer value type and
 * display texts taken from string resources.
 */
using System;
using Deployment.Resources;

namespace qp
{
    /// <summary>
    /// The "numberOfBackups" setting: how many backups of the site are kept.
    /// </summary>
    internal class MaxBackupsSetting : ach.DeploymentSetting
    {
        internal const string SettingName = "numberOfBackups";

        /// <summary>
        /// The setting name is fixed; only the provider it belongs to varies per instance.
        /// </summary>
        internal MaxBackupsSetting(string providerName) : base(SettingName, providerName)
        {
        }

        public override Type ValueType
        {
            get { return typeof(int); }
        }

        public override string DisplayName
        {
            get { return StringResources.NumberOfBackupsProviderSettingInfoDescription; }
        }

        public override string Description
        {
            get { return StringResources.NumberOfBackupsProviderSettingInfoFriendlyName; }
        }
    }
}
