/*
 * Registers a provider whose Create builds the BackupSettings provider from the given provider
 * info and deployment context. It advertises four settings, all keyed under "backupSettings":
 * backup enabled, maximum backups, continue on backup failure, and excluded providers. It reports
 * itself as a local provider, and its display texts come from resource strings.
 */
namespace BackupProviders
{
  using ach;
  using mr;
  using App.Backup;
  using Deployment.Resources;
  using Deployment.Session;
  using ExcludedProviders;
  using Permissions;
  using Providers4;

  [Provider]
  public class BackupSettingsProvider : yb.ProviderBase 
  {
    /// <summary>
    /// This one name is both the provider's Name and the key passed to every supported setting, so
    /// changing it renames all of them together.
    /// </summary>
    public const string BackupSettingsName = "backupSettings";

    protected override acp.ProviderBase Create(ProviderInfo syncContext, DeploymentContext options)
    {
      return new global::BackupSettings.BackupSettingsProvider(syncContext, options);
    }

    public override DeploymentSetting[] GetSupportedSettings()
    {
      return new DeploymentSetting[] 
      {
        new yh.BackupEnabledSetting(BackupSettingsName), 
        new qp.MaxBackupsSetting(BackupSettingsName), 
        new ContinueOnBackupFailureSetting(BackupSettingsProvider.BackupSettingsName), 
        new ExcludedProvidersSetting(BackupSettingsProvider.BackupSettingsName)
      };
    }

    public override string DisplayName
    {
      get { return StringResources.BackupSettingsProviderDescription; }
    }

    public override PermissionFlags ProviderKind
    {
      get { return PermissionFlags.LocalProvider; }
    }

    public override string SiteName
    {
      get { return "siteName"; }
    }

    public override string Name
    {
      get { return BackupSettingsName; }
    }

    public override string Description
    {
      get { return StringResources.BackupSettingsProviderFriendlyName; }
    }
  }
}
