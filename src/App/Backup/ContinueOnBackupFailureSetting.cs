/*
 * Defines the continueSyncOnBackupFailure setting for a given provider name. The base class keeps
 * the name and the provider; this class only supplies the resource text shown to users.
 */
using Deployment.Resources;
using oo;

namespace App.Backup
{
    internal class ContinueOnBackupFailureSetting : ProviderSettingBase
    {
        internal const string SettingName = "continueSyncOnBackupFailure";

        internal ContinueOnBackupFailureSetting(string providerName) : base(SettingName, providerName)
        {
        }

        public override string DisplayName
        {
            get { return StringResources.ContinueSyncOnBackupFailureProviderSettingInfoDescription; }
        }

        public override string Description
        {
            get { return StringResources.ContinueSyncOnBackupFailureProviderSettingInfoFriendlyName; }
        }
    }
}
