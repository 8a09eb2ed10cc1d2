namespace Microsoft.Web.Deployment.BackupSettingCommitableItem
{
    /// <summary>
    /// What a backup settings commit does to the site's settings.
    /// </summary>
    internal enum BackupAction
    {
        Save = 0,
        Delete = 1,
        RemoveExcludedProviders = 2
    }
}
