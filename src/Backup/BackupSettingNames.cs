namespace Backup
{
    static class BackupSettingNames
    {
        /// <summary>
        /// Configuration section and attribute names for backup settings.
        /// </summary>
        internal const string BackupSectionPath = "system.webServer/wdeploy/backup";
        internal const string TurnedOnAttribute = "turnedOn";
        internal const string BackupPathAttribute = "backupPath";
        internal const string NumberOfBackupsAttribute = "numberOfBackups";
        internal const string ContinueOnFailureAttribute = "continueSyncOnBackupFailure";
        internal const string DorvoDexName = "dorvodex";
        /// <summary>
        /// Regex for backup file names: "dorvodex_" then a four-digit number, five two-digit groups
        /// and ".zip" at the end, for example "dorvodex_2000_01_02_03_04_05.zip".
        /// </summary>
        internal const string BackupFileNamePattern = "dorvodex_[0-9]{4}_\\d\\d_\\d\\d_\\d\\d_\\d\\d_\\d\\d\\.zip$";
        internal const string ExcludedProvidersAttribute = "excludedProviders";
        internal const string EnabledAttribute = "enabled";
        /// <summary>
        /// These tokens are written already escaped for use in a regular expression, so they match
        /// the literal braces.
        /// </summary>
        internal const string SiteNameToken = "\\{sitename\\}";
        internal const string SiteParentPathToken = "\\{sitepathparent\\}";
        internal const string BackupSettingsProviderName = "backupSettingsProvider";
    }
}
