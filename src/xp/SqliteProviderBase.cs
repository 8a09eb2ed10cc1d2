using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Commands;
using Database;
using Deployment.Resources;
using Deployment.Session;
using Microsoft.Web.Deployment;
using Operations;
using Providers4;
using TransactedDatabase;

namespace xp
{
    /// <summary>
    /// A database whose source is the script a command-line tool dumps (the sqlScript child, a
    /// temporary file the tool writes when the child is read) and whose destination runs the
    /// script it is given over ADO.NET, on one connection shared by the sync.
    /// </summary>
    internal abstract class SqliteProviderBase : acp.ProviderBase, IDBProvider
    {
        private DatabaseCreator _databaseInfo;
        private FileContent.FileContentProvider _script;

        protected SqliteProviderBase(ProviderInfo info, DeploymentContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The provider's name, which also tells its shared values apart.
        /// </summary>
        public abstract string CacheKey { get; }

        public override string ProviderName
        {
            get { return CacheKey; }
        }

        protected abstract string CommandDelimiter { get; }

        protected abstract string ExecutableName { get; }

        /// <summary>
        /// Runs the tool so that it writes the database's script to the given file.
        /// </summary>
        internal abstract void RunExecutable(string arguments);

        protected abstract DatabaseCreator GetDBInfo(string connectionString);

        /// <summary>
        /// Reports a provider given no connection string.
        /// </summary>
        protected abstract void HandleInvalidUsage();

        protected string DatabasePath
        {
            get { return Info.Name; }
        }

        protected DatabaseCreator DatabaseInfo
        {
            get
            {
                if (_databaseInfo == null)
                {
                    if (string.IsNullOrEmpty(DatabasePath))
                    {
                        HandleInvalidUsage();
                    }
                    _databaseInfo = GetDBInfo(DatabasePath);
                }
                return _databaseInfo;
            }
        }

        /// <summary>
        /// includeData=false dumps the schema alone.
        /// </summary>
        protected bool GetData
        {
            get { return GetFlag("includeData", true); }
        }

        private bool GetFlag(string name, bool defaultValue)
        {
            string value = Info.Target.GetSettingValue<string>(name, null);
            return string.IsNullOrEmpty(value) ? defaultValue : bool.Parse(value);
        }

        /// <summary>
        /// The database must be reachable: a source's missing file is an error, while a
        /// destination's is made.
        /// </summary>
        public override void GetAttributes(aab.AttributeWriter writer)
        {
            DatabaseInfo.TestConnection();
        }

        /// <summary>
        /// A destination database that does not exist yet is made.
        /// </summary>
        public override void Add(fy.SyncItem source, bool whatIf)
        {
            if (!whatIf)
            {
                DatabaseInfo.EnsureDatabase(CommandTimeout);
            }
        }

        private int CommandTimeout
        {
            get { return Math.Min(Info.Target.GetSettingValue<int>("commandTimeout", (int)a.ConnectionLimits.MaximumCommandTimeout), (int)a.ConnectionLimits.MaximumCommandTimeout); }
        }

        /// <summary>
        /// A source has one child, its script; a destination is only given scripts to run.
        /// </summary>
        public override IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            if (Context.HasPackage)
            {
                return new acp.ProviderBase[0];
            }
            if (_script == null)
            {
                _script = new FileContent.FileContentProvider(Context, ur.TempFile.Create(".sql", Context).FilePath, Severity.Level.Physical, this);
            }
            return new acp.ProviderBase[] { _script };
        }

        /// <summary>
        /// A script synced to the database runs on its connection, batch by batch, within one
        /// transaction committed at the end of the sync when transacted=true.
        /// </summary>
        public override acp.ProviderBase AddChild(fy.SyncItem source, int position, bool whatIf)
        {
            TransactedConnection connection = TransactedConnection.GetOrCreate(Context, DatabaseInfo, GetFlag("transacted", false));
            return new za.SqlScriptExecutor(Context, connection, CommandDelimiter, GetFlag("removeCommandDelimiter", false), CommandTimeout, false);
        }

        /// <summary>
        /// Runs the tool, its output traced; an exit code other than 0 fails the sync.
        /// </summary>
        protected void ExecuteTool(string executable, string arguments, string displayArguments)
        {
            if (string.IsNullOrEmpty(executable) || !File.Exists(executable))
            {
                throw new DeploymentException(StringResources.RequiredDbExecutableNotFound, executable ?? ProviderName);
            }
            string quoted = ConnectionStrings2.ConnectionStringHelper.WrapInDoubleQuotes(executable);
            CommandLineRunner runner = new CommandLineRunner(new int[] { 0 }, executable, executable + " " + displayArguments, quoted + " " + arguments, null,
                Info.Target.GetSettingValue<int>("waitAttempts", Context.TimeoutSeconds), Info.Target.GetSettingValue<int>("waitInterval", Context.RetryCount),
                new CommandLineProcessExecutor.RaiseEventCallback(Context.Trace));
            runner.Run(OperationFlags.WaitForExit);
        }

        protected void ReportInsufficientArguments()
        {
            throw new DeploymentException(StringResources.MissingRequiredArgument, "path");
        }
    }
}
