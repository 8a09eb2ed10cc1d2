namespace qb
{
    /// <summary>
    /// The backup settings a site may set for itself, as the backupSettingsProvider element of
    /// the backup section names them.
    /// </summary>
    internal enum BackupSettingKey
    {
        Enabled,
        ExcludedProviders,
        NumberOfBackups,
        ContinueSyncOnBackupFailure
    }
}
