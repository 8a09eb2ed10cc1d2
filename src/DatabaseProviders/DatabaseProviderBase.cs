/*
 * Abstract base for SQL script database providers that fixes their permission kind to Database and
 * defines the settings they accept.
 */
using Permissions;

namespace DatabaseProviders
{
    internal abstract class DatabaseProviderBase : SqlProviders.SqlScriptProviderBase
    {
        /// <summary>
        /// Builds a new array of eight settings on every call, each constructed with this
        /// provider's Name.
        /// </summary>
        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            return new ach.DeploymentSetting[]
            {
                new ConnectionStrings.ConnectionStringSetting(true, this.Name),
                new si.StringSetting("includeData", this.Name),
                new si.StringSetting("transacted", this.Name),
                new App.Sql.CommandDelimiterSetting(this.Name),
                new CommandExceptions.RemoveCommandDelimiterException(this.Name),
                new WaitSettings.WaitAttemptsSetting(this.Name),
                new uu.CommandSetting(this.Name),
                new CommandTimeoutSettings.CommandTimeoutSetting(this.Name)
            };
        }

        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.Database; }
        }
    }
}
