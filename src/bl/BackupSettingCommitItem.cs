/*
 * Holds one backup-settings action and the session settings it applies to, and carries it out
 * through BackupSettingsStore when CommitChanges is called.
 */
using abn;
using BackupConfig;
using Microsoft.Web.Deployment.BackupSettingCommitableItem;
using Services.CommitOps;
using Session;

namespace bl
{
    /// <summary>
    /// A change to a site's backup settings, written to the web server's configuration when the
    /// sync commits.
    /// </summary>
    internal class BackupSettingCommitItem : ArchiveSessionBase
    {
        /// <summary>
        /// Save stores the whole object; Delete and RemoveExcludedProviders use only its
        /// PrimaryText.
        /// </summary>
        private readonly SessionState _settings;
        private readonly BackupAction _action;

        internal BackupSettingCommitItem(SessionState settings, BackupAction action)
        {
            _settings = settings;
            _action = action;
        }

        public void CommitChanges(ArchiveOptions options)
        {
            // An action outside the three cases commits nothing.
            switch (_action)
            {
                case BackupAction.Save:
                    BackupSettingsStore.SaveSettings(_settings);
                    break;
                case BackupAction.Delete:
                    BackupSettingsStore.DeleteSettings(_settings.PrimaryText);
                    break;
                case BackupAction.RemoveExcludedProviders:
                    BackupSettingsStore.RemoveExcludedProviders(_settings.PrimaryText);
                    break;
            }
        }

        /// <summary>
        /// Holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
