using Permissions;

namespace DatabaseProviders
{
    /// <summary>
    /// Adds the database settings, such as connection string, transacted, delimiter and timeouts,
    /// to a SQL script provider.
    /// </summary>
    internal abstract class DatabaseProviderBase : SqlProviders.SqlScriptProviderBase
    {
        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            return new ach.DeploymentSetting[]
            {
                new ConnectionStrings.ConnectionStringSetting(true, this.ProviderName),
                new si.StringSetting("includeData", this.ProviderName),
                new si.StringSetting("transacted", this.ProviderName),
                new App.Sql.CommandDelimiterSetting(this.ProviderName),
                new CommandExceptions.RemoveCommandDelimiterException(this.ProviderName),
                new WaitSettings.WaitAttemptsSetting(this.ProviderName),
                new uu.CommandSetting(this.ProviderName),
                new CommandTimeoutSettings.CommandTimeoutSetting(this.ProviderName)
            };
        }

        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.Database; }
        }
    }
}
