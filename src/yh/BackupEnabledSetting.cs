/*
 * Declares the enabled provider setting for backups, with its display texts taken from string
 * resources.
 */
using Deployment.Resources;

namespace yh
{
    /// <summary>
    /// The "enabled" setting: whether backups are made for the site.
    /// </summary>
    internal class BackupEnabledSetting : oo.ProviderSettingBase
    {
        internal const string SettingName = "enabled";

        /// <summary>
        /// The name is fixed as enabled; only the owning provider's name varies per instance.
        /// </summary>
        internal BackupEnabledSetting(string providerName) : base(SettingName, providerName)
        {
        }

        public override string DisplayName
        {
            get { return StringResources.EnableProviderSettingInfoDescription; }
        }

        public override string Description
        {
            get { return StringResources.EnableProviderSettingInfoFriendlyName; }
        }
    }
}
