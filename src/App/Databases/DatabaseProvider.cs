using System;
using aab;
using an;
using d;
using dc;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Sql2;
using DeploymentErrors3;
using fy;
using Keys;
using nb;
using pe;
using Providers4;
using Stubs;
using TransactedDatabase;

namespace App.Databases
{
    internal class DatabaseProvider : SqlDeploymentBase
    {
        public DatabaseProvider(ProviderInfo info, DeploymentContext context) : base(info, context)
        {
            UseWindowsAuth = true;
        }

        /// <summary>
        /// An embedded database is only written: scripts are given to it.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<App.SqlScripts.SqlScriptProviderBase> GetActualChildObjects()
        {
            return new App.SqlScripts.SqlScriptProviderBase[0];
        }

        public override void GetAttributes(AttributeWriter writer)
        {
            ae.SqlCeRuntime.EnsureLoaded();
            writer.Add(new AttributeData("databaseName", DatabaseName, AttributeKind.Hidden));
            // The database name must be a fully qualified path; anything else fails attribute
            // collection.
            if (!Paths2.PathHelper.IsFullyQualified(DatabaseName))
            {
                string message = StringFormatter.Format(StringResources.PathMustBeRooted, new object[] { DatabaseName });
                throw new ri.EncryptionException(KeyCode.PathNotRooted, message, message);
            }
        }

        public override void Add(SyncItem item, bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
            AzureDetector.EnsureNotAzure();
            CreateDatabase(item);
        }

        public override void Update(SyncItem item, bool whatIf)
        {
            Add(item, whatIf);
        }

        private void CreateDatabase(SyncItem item)
        {
            // Any existing database file is deleted before a new one is initialised, so its
            // contents are not kept.
            RecreateDatabaseFile();
            DatabaseSettings.Reset();
            AllowDataChanges = true;
        }

        private void RecreateDatabaseFile()
        {
            try
            {
                if (FileOperations.FileExists(DatabaseName))
                {
                    FileOperations.DeleteFile(DatabaseName);
                }
                StubMethods.Initialize(DatabaseSettings.ConnectionString);
            }
            catch (Exception ex)
            {
                // On failure schema changes are turned off before the error is rethrown as a
                // wrapped exception.
                AllowSchemaChanges = false;
                throw new DeploymentWrapperException(ex, StringResources.CannotCreateDatabase, new object[] { DatabaseName });
            }
        }

        public override acp.ProviderBase AddChild(SyncItem item, int index, bool whatIf)
        {
            // The file is recreated and the connection opened only for the first child; later
            // children reuse the same connection.
            if (SyncOptions == null)
            {
                RecreateDatabaseFile();
                SyncOptions = TransactedConnection.GetOrCreate(Context, DatabaseSettings, false);
            }
            return new za.SqlScriptExecutor(Context, SyncOptions, CommandDelimiter, RemoveCommandDelimiter, 0, true);
        }
    }
}
