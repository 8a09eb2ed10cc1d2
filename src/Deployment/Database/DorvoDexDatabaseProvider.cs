/*
 * Deploys to and reads from a SQL Server database, or a .dacpac file on disk, for the deployment
 * framework. The provider's name is either a connection string or a fully qualified file path, and
 * that choice sets which branch every operation takes. Server work runs either out of process
 * through dorvodex.exe or in process through a DacDeployer. The out-of-process runs stream their
 * XML output into a shared buffer, which ParseCommandOutput then turns back into traces, result
 * summaries or thrown exceptions. Database, Extractor and several settings are created on first
 * use and cached for the life of the instance.
 */
namespace Deployment.Database
{
    using aab;
    using acp;
    using an;
    using fy;
    using nb;
    using System;
    using System.Diagnostics;
    using System.Xml;
    using System.IO;
    using System.Data.SqlClient;
    using System.Text;
    using System.Globalization;
    using global::Database;
    using Access;
    using Commands;
    using Deployment.DacDeploy;
    using Deployment.DorvoDex;
    using Deployment.Resources;
    using Deployment.Session;
    using Deployment.Smo;
    using Deployment2;
    using DeploymentErrors3;
    using FileStreams;
    using Keys;
    using Kinds;
    using global::Operations;
    using Providers4;
    using SqlDatabases;
    using SqlServerAccess;
    using Streams;
    using SyncReporting;
    using global::Tracing;
    using Tracing3;
    using XmlUtilities;
    using a;
    using cr;
    using d;
    using ip;
    using pe;
    using mp;
    using rk;
    using ur;
    using zg;

    internal class DorvoDexDatabaseProvider : ProviderBase, Microsoft.Web.Deployment.IDBProvider
    {
        internal const string DatabaseNameKey = "databaseName";
        internal const string PathKey = "path";
        /// <summary>
        /// The leading comma lets each formatted option be appended directly to a command line:
        /// option x with value True becomes ,x="True".
        /// </summary>
        internal const string AttributeFormat = ",{0}=\"{1}\"";
        internal const int DefaultCommandTimeout = 120;

        private StringBuilder _commandOutput;
        private DatabaseCreator _dbHelper;
        private string _dorvodexArgsTemplate;
        private string _DacpacArgsTemplate;
        private bool _isLocalDB;
        /// <summary>
        /// Stays null until CanConnect first runs; after that it holds that first result.
        /// </summary>
        private bool? _connectionTest;
        private string _connectionString;
        private DacDeployer _dacUtilities;
        /// <summary>
        /// Stays null until DropDestinationDatabase first reads the setting; the value is then
        /// cached.
        /// </summary>
        private bool? _dropDestinationDacpac;
        private string _providerPath;
        /// <summary>
        /// Stays null until DacpacAction first reads the setting; the value is then cached.
        /// </summary>
        private Kind2? _dacpacAction;

        /// <summary>
        /// options.Name is kept as the connection string. It is also the file path when the
        /// provider targets a local .dacpac.
        /// </summary>
        internal DorvoDexDatabaseProvider(ProviderInfo options, DeploymentContext deployer, string providerPath, string DacpacArgsTemplate, string dorvodexArgsTemplate)
            : base(options, deployer)
        {
            this._connectionString = options.Name;
            // A fully qualified path marks a local file target, which turns off every SQL
            // connection path below.
            if (Paths2.PathHelper.IsFullyQualified(this._connectionString))
            {
                this._isLocalDB = true;
            }
            this._dorvodexArgsTemplate = dorvodexArgsTemplate;
            this._DacpacArgsTemplate = DacpacArgsTemplate;
            this._providerPath = providerPath;
        }

        /// <summary>
        /// Gets the command timeout from the provider settings.
        /// </summary>
        internal int CommandTimeout
        {
            get
            {
                // Value is in seconds, with 120 when the setting is absent.
                // CommandTimeoutMilliseconds derives the per-attempt wait from it.
                return Info.Target.GetSettingValue<int>("commandTimeout", DefaultCommandTimeout);
            }
        }

        /// <summary>
        /// Turns the XML that dorvodex.exe wrote to its output into effects in this process. It
        /// must run only after the command has finished, because it reads the whole buffer at once.
        /// </summary>
        private void ParseCommandOutput()
        {
            // With no resolver and the safe reader settings, external entities and DTD references
            // in the child's output are not fetched.
            XmlDocument docOut=new XmlDocument(){ XmlResolver=null};
            try
            {
                using (StringReader sr = new StringReader(CommandOutput.ToString()))
                using (XmlReader reader = XmlReader.Create(sr, XmlHelper.CreateSafeReaderSettings()))
                {
                    docOut.Load(reader);
                }
            }
            catch (XmlException xe)
            {
                // Output that is not well-formed XML, including empty output, becomes an
                // InvalidSerializedResult error instead of a raw XmlException.
                throw new DeploymentErrorException(
                    KeyCode.InvalidSerializedResult,
                    xe,
                    StringResources.DACPACProcessInvalidOutput);
            }
            // Each result element carries one serialized object in its data attribute. The
            // elements are handled in document order.
            XmlNodeList nodes = docOut.SelectNodes(@"//result");
            foreach (XmlNode n in nodes)
            {
                object rep = StreamHelper.ReadValue(n.Attributes["data"].Value);
                // The first serialized exception is rethrown here, so any result elements after it
                // are never processed.
                if (rep is Exception)
                {
                    throw rep as Exception;
                }

                if (rep is TraceEvent)
                {
                    if (rep is TraceMessage)
                    {
                        Context.Trace(rep as TraceMessage);
                    }
                    else if (rep is Tracing4.TraceMessage)
                    {
                        Context.Trace(rep as Tracing4.TraceMessage);
                    }
                }
                else if (rep is SyncResults)
                {
                    // Counts reported by the child process are merged into this session's summary,
                    // as if the work had run in process.
                    Context.Summary.Merge(rep as SyncResults);
                }
                rep = null;
            }
        }

        /// <summary>
        /// Execute dorvodex.exe to perfom the provider's work.
        /// </summary>
        internal void RunDorvoDex(string dorvodexExe, string arguments, int timeout, int progressInterval)
        {
            // Throws before anything is launched unless dorvodex.exe.config targets runtime 4.0 or
            // later.
            DorvoDexExecutor.ValidateRuntimeConfig();
            // Clearing the shared buffer keeps output from an earlier run from being parsed a
            // second time.
            this.CommandOutput.Length = 0;
            // Quoting the executable path keeps a path that contains spaces as one argument.
            string executeArgs = string.Format(CultureInfo.InvariantCulture, "\"{0}\" {1}", dorvodexExe, arguments);
            CommandLineRunner dcmd = new CommandLineRunner(
                new int[] { },
                null,
                DorvoDexExecutor.ExecutableName,
                executeArgs,
                string.Empty,
                null,
                progressInterval,
                timeout,
                HandleExecuteEvent);
            OperationFlags dstate = OperationFlags.UseChildProcess;
            Context.Trace(new TraceMessage(TraceLevel.Verbose, StringResources.DACPACProcessInProgress, CommandTimeout));
            dcmd.Run(dstate);
            // Parsing happens only after Run returns, so errors reported by the child surface as
            // exceptions from this call.
            ParseCommandOutput();
        }

        /// <summary>
        /// Execute dorvodex.exe to perfom the provider's work.
        /// </summary>
        internal void RunDorvoDexElevated(string dorvodexExe, string arguments, int timeout, int progressInterval)
        {
            DorvoDexExecutor.ValidateRuntimeConfig();
            this.CommandOutput.Length = 0;
            string executeArgs = string.Format(CultureInfo.InvariantCulture, "\"{0}\" {1}", dorvodexExe, arguments);
            CommandLineRunner dcmd = new CommandLineRunner(
                new int[] { },
                null,
                DorvoDexExecutor.ExecutableName,
                executeArgs,
                string.Empty,
                null,
                progressInterval,
                timeout,
                HandleExecuteEvent);
            OperationFlags dstate = OperationFlags.UseChildProcess;
            Context.Trace(new TraceMessage(TraceLevel.Verbose, StringResources.DACPACProcessInProgress, CommandTimeout));
            // Same as RunDorvoDex except that the connection and request limits are passed through
            // to the runner.
            dcmd.RunCommand(dstate, ConnectionLimits.MaxConnections, ConnectionLimits.MaxRequests);
            ParseCommandOutput();
        }

        private StringBuilder CommandOutput
        {
            get
            {
                if (_commandOutput == null)
                {
                    _commandOutput = new StringBuilder();
                }

                return _commandOutput;
            }
        }

        /// <summary>
        /// Gathers stdout events into the buffer for later parsing, and forwards trace messages to
        /// the session straight away.
        /// </summary>
        private void HandleExecuteEvent(TraceEvent entry)
        {
            if (entry is Commands.OutputTraceEvent)
            {
                CommandOutput.Append(entry.Message);
            }
            if (entry is App.Tracing.Messages.TraceMessage)
            {
                Context.Trace(entry);
            }
        }

        /// <summary>
        /// Get a list of attribtues that can be specified for this provider instance.
        /// </summary>
        /// <param name="attributeList"></param>
        public override void GetAttributes(AttributeWriter attributeList)
        {
            // Fails early when the framework or the SQL libraries are missing. After one success
            // the check is skipped for the rest of the process.
            DorvoDexExecutor.EnsureFrameworkInstalled();

            // For a file target, no database is contacted; only warnings are raised when the
            // context carries a package.
            if (this.IsLocalFile)
            {
                if (Context.HasPackage)
                {
                    if (DacpacAction != Kind2.None)
                    {
                        Context.Trace(new TraceMessage(TraceLevel.Warning, StringResources.ActionIgnoredWhenDestinationIsDacPacFile));
                    }

                    if (FileOperations.FileExists(_connectionString))
                    {
                        Context.Trace(new TraceMessage(TraceLevel.Warning, StringResources.DacpacFileWillBeOverwritten));
                    }
                }

                // Only the file name is reported: a target path ending in app.dacpac gives
                // databaseName app.dacpac.
                attributeList.Add(new AttributeData(DatabaseNameKey,
                                                  PathUtilities.PathHelper.GetFileName(_connectionString),
                                                  AttributeKind.Required));
            }
            else
            {
                attributeList.Add(new AttributeData(DatabaseNameKey,
                                                  this.DatabaseName,
                                                  AttributeKind.Required));

                //Check if the database is accessible if database name is specified.
                try
                {
                    // Opening and closing a connection checks access now, instead of letting the
                    // first real operation fail later.
                    using (var dbConn = new SqlConnection(this.Database.ConnectionString))
                    {
                        dbConn.Open();
                    }
                }
                catch (SqlException e)
                {
                    string report = StringFormatter.Format(StringResources.CannotConnectToDatabase, this.DatabaseName);
                    // Both the message and the detail use the same formatted text, which names the
                    // database.
                    throw new DeployException(e, KeyCode.DatabaseNotAccessible, report, report);
                }
            }
            if (Context.HasPackage)
            {
                throw new Microsoft.Web.Deployment.DeploymentException();
            }
        }

        internal string DatabaseName
        {
            get
            {
                return this.Database.DatabaseName;
            }
        }

        internal DatabaseCreator Database
        {
            get
            {
                // Built once from the raw connection string. DatabaseName, DropDatabaseIfNeeded,
                // CanConnect and Extractor all share this instance.
                if (_dbHelper == null)
                {
                    _dbHelper = new SqlDatabaseProvider(
                        this.SourcePath,
                        false);
                }

                return _dbHelper;
            }
        }

        /// <summary>
        /// Update the resource specified by this provider instance.
        /// </summary>
        /// <param name="sourceObject">The object to add.</param>
        /// <param name="testOnly">When this is true, it means that the set operation should only simulate the add.</param>
        public override void Update(SyncItem sourceObject, bool testOnly)
        {
            Add(sourceObject, testOnly);
        }

        /// <summary>
        /// Gets the message describing what happens when the object is added.
        /// </summary>
        /// <param name="sourceObjectName">The name of the object that is being asked about.</param>
        /// <returns>The message.</returns>
        public override string GetAddMessage(string sourceObjectName)
        {
            string actualName = sourceObjectName;
            // A null name is formatted as an empty string, so the message never contains a null
            // argument.
            if (sourceObjectName == null)
            {
                actualName = string.Empty;
            }
            sourceObjectName = actualName;
            return StringFormatter.Format(StringResources.AddingDatabaseMessage, sourceObjectName);
        }

        /// <summary>
        /// Gets the message describing what happens when the child object is added.
        /// </summary>
        /// <returns>The message.</returns>
        public override string GetAddChildMessage(string destParentName, string destObjectName)
        {
            return GetAddMessage(destObjectName);
        }

        /// <summary>
        /// Gets the message describing what happens when the object is updated.
        /// </summary>
        /// <param name="sourceObjectName">The name of the object that is being asked about.</param>
        /// <returns>The message.</returns>
        public override string GetUpdateMessage(string sourceObjectName)
        {
            return GetAddMessage(sourceObjectName);
        }

        /// <summary>
        /// Builds the option suffix that is appended to dorvodex command lines. Only settings with
        /// a non-null value whose option type is bool or an enum are included; if none qualify, the
        /// result is an empty string.
        /// </summary>
        private string GenerateProviderOptions()
        {
            string retVal = string.Empty;
            foreach (var dopt in Info.Target)
            {
                if (dopt.Value != null)
                {
                    // Settings of any other type, such as strings, are left off the command line
                    // entirely.
                    if (dopt.ProviderOption == typeof(bool) || dopt.ProviderOption.IsSubclassOf(typeof(Enum)))
                    {
                        retVal += string.Format(
                            CultureInfo.CurrentCulture,
                            DorvoDexDatabaseProvider.AttributeFormat,
                            dopt.Name,
                            dopt.Value);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Get an Stream reference of the Database.
        /// </summary>
        /// <returns>The Stream reference of the Database.</returns>
        public override Stream GetStream()
        {
            Stream s = null;
            // Every branch runs under the impersonated identity, so file and database access use
            // that account.
            using (IdentityProvider.Impersonate())
            {
                if (this.IsLocalFile)
                {
                    s = FileStreamFactory.OpenFileStream(_connectionString, FileMode.Open, FileAccess.Read);
                }
                else if (DorvoDexExecutor.IsLegacyRuntime)
                {
                    // On a pre-4.0 runtime the package cannot be built in process. Instead,
                    // dorvodex.exe writes it to a temporary .dacpac file, which is then read back.
                    string tmpFile = TempFile.Create(".dacpac", Context).FilePath;
                    string options = GenerateProviderOptions();
                    // The placeholder order here is connection string, options, then temp file.
                    // The deployment template used in Add takes the temp file first.
                    string arguments = string.Format(
                        CultureInfo.CurrentCulture,
                        this.DacpacArgsTemplate,
                        _connectionString,
                        options,
                        tmpFile);
                    try
                    {
                        this.RunDorvoDex(
                            DorvoDexExecutor.ExecutablePath,
                            arguments,
                            CommandTimeoutMilliseconds,
                            RetryInterval);
                    }
                    catch (DeploymentErrorException ex)
                    {
                        // A process timeout is rethrown as CommandTimedOut, naming the extraction
                        // phase, the configured timeout and the 120-second default. Any other
                        // error passes through unchanged.
                        if (ex.ErrorCode == KeyCode.ProcessTimedOut)
                        {
                            throw new DeploymentErrorException(
                                KeyCode.CommandTimedOut,
                                ex,
                                StringResources.DACPACProcessTimedout,
                                "extraction",
                                CommandTimeout,
                                DefaultCommandTimeout);
                        }
                        else
                        {
                            throw;
                        }
                    }
                    // The file is opened only after the child process has finished writing it.
                    s = FileStreamFactory.OpenFileStream(tmpFile, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    // On runtime 4.0 or later, the package is built in process from the target
                    // database.
                    s = Extractor.BuildPackage();
                }
            }
            // Each branch must yield a seekable stream; rewinding makes the caller read from the
            // first byte.
            s.Position = 0;
            return s;
        }

        internal bool DropDestinationDatabase
        {
            get
            {
                // The setting is read once. Later changes to the target settings are not seen by
                // this instance.
                if (!this._dropDestinationDacpac.HasValue)
                {
                    this._dropDestinationDacpac = Info.Target.GetSettingValue<bool>(
                        "dropDestinationDatabase",
                        false);
                }

                return this._dropDestinationDacpac.Value;
            }
        }

        /// <summary>
        /// For a server target with dropDestinationDatabase set, deletes the existing database and
        /// recreates it empty before deployment.
        /// </summary>
        private void DropDatabaseIfNeeded()
        {
            if (!this.IsLocalFile && this.DropDestinationDatabase)
            {
                try
                {
                    using (SqlConnection conn = new SqlConnection(this.Database.ConnectionString))
                    {
                        conn.Open();

                        Context.Trace(new TraceMessage(
                            TraceLevel.Verbose,
                            StringResources.DroppingDatabase,
                            this.DatabaseName));
                        SmoObjectWrapper dbo = new DatabaseLocator(new SqlSessionHandle(conn)).GetDatabase(this.DatabaseName);
                        // A database that does not exist is not an error. Creation still follows
                        // below.
                        if (dbo != null)
                        {
                            // The database is switched to single-user access with rollback before
                            // the drop, which ends other sessions that are using it.
                            dbo.SetSingleUserAccess();
                            dbo.AlterWithRollback();
                            dbo.Drop();
                        }
                        // This runs whether or not a database was dropped, so the deployment
                        // always finds a database in place.
                        Database.EnsureDatabase(this.CommandTimeout);
                    }
                }
                catch (SqlException we)
                {
                    throw new DeploymentWrapperException(
                        we,
                        StringResources.CannotCreateDatabase,
                        this.DatabaseName);
                }
            }
        }

        /// <summary>
        /// Add the resource specified by this provider instance.
        /// </summary>
        /// <param name="sourceObject">The object to add.</param>
        public override void Add(SyncItem sourceObject, bool testOnly)
        {
            // A test run returns before DropDatabaseIfNeeded, so simulating never deletes data.
            if (testOnly)
            {
                return;
            }

            // The drop must happen before the package is applied, or the new content would be
            // deleted along with the old database.
            DropDatabaseIfNeeded();
            using (Stream stream = sourceObject.GetStream())
            {
                if (this.IsLocalFile)
                {
                    // FileMode.Create replaces any existing file at the target path, which
                    // GetAttributes warns about.
                    using (FileStream fs = FileStreamFactory.OpenFile(_connectionString, FileMode.Create))
                    {
                        StreamHelper.CopyStream(stream, fs);
                    }
                }
                else
                {
                    using (IdentityProvider.Impersonate())
                    {
                        // Any nonzero connection or request limit sends the work through the
                        // elevated runner, which receives both limits.
                        bool useDAC = ConnectionLimits.MaxConnections > 0u
                            || ConnectionLimits.MaxRequests != 0u;
                        // Out-of-process deployment is used on a pre-4.0 runtime or when limits
                        // are set, unless SkipConfigSettings is on. In that case the in-process
                        // path below is taken even on an old runtime.
                        if ((DorvoDexExecutor.IsLegacyRuntime || useDAC) && !DeploymentProviderRegistry.SkipConfigSettings)
                        {
                            string tmpFile = TempFile.Create(".dacpac", Context).FilePath;

                            using (Stream fs = FileStreamFactory.OpenFileStream(tmpFile, FileMode.Create, FileAccess.Write))
                            {
                                StreamHelper.CopyStream(stream, fs);
                            }

                            string providerOptions = GenerateProviderOptions();
                            // Here {0} is the temp .dacpac and {1} the connection string. The bool
                            // and enum options are appended after the formatted template.
                            string arguments = string.Format(
                            CultureInfo.CurrentCulture,
                            this.DorvodexArgsTemplate,
                            tmpFile,
                            _connectionString);
                            try
                            {
                                if (useDAC)
                                {
                                    this.RunDorvoDexElevated(
                                        DorvoDexExecutor.ExecutablePath,
                                        arguments + providerOptions,
                                        CommandTimeoutMilliseconds,
                                        RetryInterval);
                                }
                                else
                                {
                                    this.RunDorvoDex(
                                        DorvoDexExecutor.ExecutablePath,
                                        arguments + providerOptions,
                                        CommandTimeoutMilliseconds,
                                        RetryInterval);
                                }
                            }
                            catch (DeploymentErrorException ex)
                            {
                                if (ex.ErrorCode == KeyCode.ProcessTimedOut)
                                {
                                    throw new DeploymentErrorException(
                                        KeyCode.CommandTimedOut,
                                        ex,
                                        StringResources.DACPACProcessTimedout,
                                        "deployment",
                                        CommandTimeout,
                                        DefaultCommandTimeout);
                                }
                                else
                                {
                                    throw;
                                }
                            }
                        }
                        else
                        {
                            // This in-process path applies the package according to DacpacAction.
                            // Any text it returns is traced only when an action is set.
                            string outputString = Extractor.GenerateOutput(
                                stream,
                                DacpacAction);
                            if (DacpacAction != Kind2.None &&
                                !string.IsNullOrEmpty(outputString))
                            {
                                Context.Trace(
                                    new Tracing4.TraceMessage(
                                        TraceLevel.Info,
                                        outputString));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Context.TimeoutSeconds must be nonzero, because the integer division throws when it is
        /// zero.
        /// </summary>
        internal int CommandTimeoutMilliseconds
        {
            get
            {
                // The command timeout shared out over the runner's waits, one per retry attempt
                // (the context's TimeoutSeconds, 5 by default): 120 s gives 24000 ms each. It is
                // taken in milliseconds first, so a timeout below the attempt count is not 0.
                return CommandTimeout * 1000 / Context.TimeoutSeconds;
            }
        }

        internal int RetryInterval
        {
            get
            {
                // The runner's interval reuses the same context value that divides the timeout in
                // CommandTimeoutMilliseconds.
                return Context.TimeoutSeconds;
            }
        }

        internal DacDeployer Extractor
        {
            get
            {
                // Built once from Database's connection string rather than the raw provider name.
                // It also receives the target settings and the session context.
                if (_dacUtilities == null)
                {
                    _dacUtilities = new DacDeployer(
                        Database.ConnectionString,
                        Info.Target,
                        Context);
                }
                return _dacUtilities;
            }
        }

        public override string ProviderName
        {
            get { return DacFxProvider.ProviderName; }
        }

        /// <summary>
        /// The path of this provider instance.
        /// </summary>
        public override string Path
        {
            get
            {
                return _providerPath;
            }
        }

        /// <summary>
        /// The kind of this provider.
        /// </summary>
        public override AccessFlags EntryFlags
        {
            get
            {
                return AccessFlags.Read;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Create a key attribute data instance.
        /// </summary>
        /// <returns>A new instance of AttributeData.</returns>
        public override AttributeData CreateKeyAttributeData()
        {
            return new AttributeData(PathKey, GetProviderPath(), AttributeKind.Key);
        }

        private string GetProviderPath()
        {
            string retVal;
            try
            {
                // Tries to decrypt the password part of the connection string and stores the
                // result as the protected value. The decrypted string also becomes the key path.
                string temp = ParseHelpers.DecryptValue(this._connectionString, "password");
                Info.Native.ProtectedValue = temp;
                retVal = temp;
            }
            catch (Microsoft.Web.Deployment.DeploymentException)
            {
                // If decryption fails with a DeploymentException, the raw connection string is
                // used unchanged as the key.
                retVal = this._connectionString;
            }

            return retVal;
        }

        internal bool CanConnect
        {
            get
            {
                // The first attempt decides the result for the life of the instance. A later
                // outage or recovery is not noticed.
                if (!this._connectionTest.HasValue)
                {
                    try
                    {
                        using (SqlConnection conn = new SqlConnection(this.Database.ConnectionString))
                        {
                            conn.Open();
                        }
                        this._connectionTest = true;
                    }
                    catch
                    {
                        // Every exception, not only SqlException, counts as a failed connection
                        // here.
                        this._connectionTest = false;
                    }
                }

                return this._connectionTest.Value;
            }
        }

        protected string SourcePath
        {
            get
            {
                return this._connectionString;
            }
        }

        private bool IsLocalFile
        {
            get
            {
                return this._isLocalDB;
            }
        }

        private string DorvodexArgsTemplate
        {
            get
            {
                return _dorvodexArgsTemplate;
            }
        }

        private string DacpacArgsTemplate
        {
            get
            {
                return _DacpacArgsTemplate;
            }
        }

        private Kind2 DacpacAction
        {
            get
            {
                // A missing dacpacAction setting means Kind2.None, which makes Add skip tracing
                // the in-process output.
                if (!_dacpacAction.HasValue)
                {
                    _dacpacAction = Info.Target.GetSettingValue<Kind2>("dacpacAction", Kind2.None);
                }
                return _dacpacAction.Value;
            }
        }
    }
}
