using System.Collections.Generic;
using App.SqlScripts;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Sql2;
using fy;
using Providers4;
using TransactedDatabase;

namespace Deploy.DatabaseProviders
{
    /// <summary>
    /// A database on a SQL Server (Data Source=server;Initial Catalog=db): the destination is made
    /// when missing and runs the scripts given it; the source is scripted through SMO.
    /// </summary>
    internal class FallbackProvider : SqlDeploymentBase
    {
        public FallbackProvider(ProviderInfo info, DeploymentContext context) : base(info, context)
        {
        }

        /// <summary>
        /// A source's child is its script, which SMO makes; a destination has none of its own.
        /// </summary>
        protected override IEnumerable<SqlScriptProviderBase> GetActualChildObjects()
        {
            if (Context.HasPackage)
            {
                return new SqlScriptProviderBase[0];
            }
            wd.ScriptResult script = SqlScripting.SqlScriptGenerator.GenerateDatabaseScript(Info, Context, ConnectionStringBuilder, DatabaseName);
            if (script.Error != null)
            {
                throw script.Error;
            }
            return new SqlScriptProviderBase[] { script };
        }

        public override void Add(SyncItem item, bool whatIf)
        {
            if (!whatIf)
            {
                DatabaseSettings.EnsureDatabase(CommandTimeout);
            }
        }

        public override acp.ProviderBase AddChild(SyncItem item, int index, bool whatIf)
        {
            if (SyncOptions == null)
            {
                string transacted = Info.Target.GetSettingValue<string>("transacted", null);
                SyncOptions = TransactedConnection.GetOrCreate(Context, DatabaseSettings, !string.IsNullOrEmpty(transacted) && bool.Parse(transacted));
            }
            return new za.SqlScriptExecutor(Context, SyncOptions, CommandDelimiter, RemoveCommandDelimiter, CommandTimeout, false);
        }
    }
}
