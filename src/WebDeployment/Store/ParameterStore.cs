/*
 * Keeps the deployment parameters of one web application and the values assigned to them for each
 * path, and saves both under a folder named after the application inside the manager's web-deploy
 * directory. Parameter definitions live in a lazily created ParameterEntryStore. Values live in
 * ConfigFileTransaction objects keyed case-insensitively by path, with the empty path acting as
 * the default set. Mutating methods take _syncRoot and write into the matching transaction, then
 * rely on Commit to create the folder, save everything and roll back on failure. A
 * FileSystemWatcher over the application root and a saved web.config write time decide which
 * DeployOptions flags the ConnectionStringSyncer rescans with when databases are loaded, and two
 * builders turn the provider settings into XML manifests filtered by skip directives.
 */
namespace WebDeployment.Store
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Xml;
    using aag;
    using an;
    using hf;
    using hz;
    using ip;
    using it;
    using kr;
    using li;
    using mf;
    using pb;
    using qk;
    using rk;
    using vr;
    using wp;
    using xj;
    using SqlEscaping;
    using App.Regex;
    using DatabaseDiscovery;
    using Deployment.Connections2;
    using Deployment.Resources;
    using Deployment.Settings;
    using Deployment.SyncParameters;
    using Deployment2;
    using DeployUtilities;
    using FileSystem4;
    using IisExpressDeployment;
    using Keys;
    using Limits;
    using Options.Flags;
    using ParameterItems;
    using Phases;
    using Providers;
    using SetCollections;
    using SkipDirectives2;
    using SkipRules;
    using SyncRules;
    using Validation;
    using PathHelper = PathUtilities.PathHelper;
    using WindowsPathHelper = Paths2.PathHelper;

    /// <summary>
    /// Setters change the transactions in memory only; ResetState, LoadDatabasesWithFlags and
    /// InitializeDefaults call Commit themselves, and other callers must call Commit to save their
    /// changes.
    /// </summary>
    public sealed class ParameterStore
    {
        #region Fields

        /// <summary>
        /// Folder under the manager's WebDeployPath named by the sanitized relative path; it holds
        /// the parameter list and one subfolder per value transaction.
        /// </summary>
        private string _physicalPath;
        private string _appName;
        private string _relativePath;
        private string _contentFolder;
        private string _siteFolder;
        /// <summary>
        /// Set once Commit has had to create the store folder; Rollback then deletes the whole
        /// folder recursively. Nothing in this class clears it again.
        /// </summary>
        private bool _createdStoreDirectory;
        /// <summary>
        /// Raised by the watcher's Error event; LoadDatabases then replaces the sync flags with
        /// DeployOptions.All, because events may have been lost.
        /// </summary>
        private bool _watcherFailed;
        /// <summary>
        /// Application root on disk, expanded from the relative path; the watcher observes it and
        /// web.config is looked up in it.
        /// </summary>
        private string _rootPath;
        /// <summary>
        /// Cache for ConnectionString; when it is null or empty, the getter searches again.
        /// </summary>
        private string _connectionString;
        private IisExpressDeployer _manager;
        private ParameterEntryStore _parameterEntryList;
        private Dictionary<string, string> _pairedNames;
        /// <summary>
        /// Value transactions keyed by path, compared case-insensitively; the Providers property
        /// creates this map and fills it from folders already on disk.
        /// </summary>
        private Dictionary<string, ConfigFileTransaction> _providers;
        /// <summary>
        /// Stays null until the first LoadDatabasesWithFlags, which uses that null to start the
        /// watcher exactly once.
        /// </summary>
        private List<DiscoveryEntry> _databaseInfoCache;
        private FileSystemWatcher _watcher;
        /// <summary>
        /// Starts true in the constructor so that watcher events add no flags until the first
        /// database load resets it to false; after that, only the first relevant event between
        /// loads sets flags.
        /// </summary>
        private bool _changeDetected;
        private Dictionary<string, string> _scriptingOptions;
        private Dictionary<string, string> _enforcedScriptingOptions;
        private ConnectionStringSyncer _deployContext;
        private SetCollection<string> _mySqlExcludedOptions;
        /// <summary>
        /// Last seen web.config write time; DateTime.MinValue when the file was absent at the time
        /// it was recorded.
        /// </summary>
        private DateTime _webConfigWriteTime;
        /// <summary>
        /// Guards the transactions, the caches and the sync flags that the public methods change.
        /// </summary>
        private readonly object _syncRoot;
        private const string WebConfigFilename = "web.config";

        #endregion

        #region Properties

        /// <summary>
        /// Returns the value of a default-path parameter tagged ConnectionString. The loop does not
        /// stop at the first match, so when several parameters carry the tag, the last one wins.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // An empty cache is searched again on every read, so an empty result is never
                // treated as final.
                if (String.IsNullOrEmpty(_connectionString))
                {
                    lock (_syncRoot)
                    {
                        foreach (SyncParameter parameter in GetParameters(String.Empty))
                        {
                            if ((parameter.Tag & OptionFlags.ConnectionString) == OptionFlags.ConnectionString)
                            {
                                _connectionString = parameter.Value;
                            }
                        }
                    }
                }
                // Reached when no parameter carries the tag; callers get an empty string instead
                // of null.
                if (_connectionString == null)
                {
                    _connectionString = String.Empty;
                }
                return _connectionString;
            }
            set
            {
                _connectionString = value;
            }
        }

        public IisExpressDeployer DefinitionManager
        {
            get
            {
                return _manager;
            }
        }

        public string RelativePath
        {
            get
            {
                return _relativePath;
            }
        }

        /// <summary>
        /// Reports true as soon as the parameter list or any value transaction reports IsCommitted.
        /// It reads the fields instead of the lazy properties, so reading it never creates the
        /// store or loads transactions from disk.
        /// </summary>
        public bool HasPendingChanges
        {
            get
            {
                if (_parameterEntryList != null && _parameterEntryList.IsCommitted)
                {
                    return true;
                }
                if (_providers != null)
                {
                    foreach (ConfigFileTransaction provider in _providers.Values)
                    {
                        if (provider.IsCommitted)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Reading this creates the ParameterEntryStore on first use.
        /// </summary>
        public IEnumerable<SyncParameter> Parameters
        {
            get
            {
                return ParameterEntryList.Items;
            }
        }

        /// <summary>
        /// Virtual path, for example RelativePath "site/app" gives "site/app/App_Data"; the
        /// data-directory rewrites in the XML builders and CloneParameter resolve against it.
        /// </summary>
        public string AppDataFolder
        {
            get
            {
                return RelativePath + "/App_Data";
            }
        }

        /// <summary>
        /// Physical counterpart of AppDataFolder, built from RootPath instead of the relative path.
        /// </summary>
        public string AppDataPhysicalPath
        {
            get
            {
                return PathHelper.CombinePaths(RootPath, "App_Data");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The reset runs under the lock; Commit then takes the lock on its own to save the reset
        /// state.
        /// </summary>
        public void ResetState()
        {
            lock (_syncRoot)
            {
                DeployContext.Sync(DeployOptions.Reset);
            }
            Commit();
        }

        /// <summary>
        /// Replaces the entry in the transaction for the trimmed path and creates that transaction
        /// if needed; the change is saved only by Commit.
        /// </summary>
        public void UpdateEntry(ParameterEntry entry, string path)
        {
            path = (path ?? String.Empty).Trim();
            lock (_syncRoot)
            {
                GetOrCreateProvider(path.Trim()).ReplaceWebItem(entry);
            }
        }

        /// <summary>
        /// On a miss, settings is forced to null; the second out value of TryFindResource is not
        /// used.
        /// </summary>
        public bool TryGetSetting(string providerName, string path, out ProviderSettings settings)
        {
            string ignored;
            if (DeployContext.Store.TryFindResource(providerName, path, out settings, out ignored))
            {
                return true;
            }
            settings = null;
            return false;
        }

        /// <summary>
        /// Copies default-path values into the given path. An empty path would name the default set
        /// itself, so nothing is done.
        /// </summary>
        public void ApplyDefaultTo(string path)
        {
            if (!String.IsNullOrEmpty(path))
            {
                SyncParameters(String.Empty, path);
            }
        }

        /// <summary>
        /// Copies values from the source path's entries into the target path, but only for names
        /// the target has no entry for yet, so existing target values are never overwritten.
        /// </summary>
        public void SyncParameters(string sourcePath, string targetPath)
        {
            if (String.IsNullOrEmpty(targetPath))
            {
                return;
            }
            targetPath = targetPath.Trim();
            if (sourcePath == null)
            {
                sourcePath = String.Empty;
            }
            sourcePath = sourcePath.Trim();
            // A source equal to the target (compared case-insensitively, like the provider map)
            // has nothing to copy.
            if (sourcePath.Equals(targetPath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            lock (_syncRoot)
            {
                ConfigFileTransaction target;
                if (TryGetProvider(targetPath, out target))
                {
                    // GetParameterEntries creates an empty transaction for the source path when
                    // none exists; it takes the same lock again, which Monitor allows on one
                    // thread.
                    foreach (ParameterEntry entry in GetParameterEntries(sourcePath))
                    {
                        ParameterEntry existing;
                        if (!target.TryGetWebItem(entry.Name, out existing))
                        {
                            SyncParameter parameter = null;
                            // A name is copied only while the parameter list still defines it and
                            // the parameter is not tagged Hidden; a name missing from the list
                            // produces a warning instead.
                            if (!((SettingsCollectionBase<SyncParameter>)ParameterEntryList).TryGetValue(entry.Name, ref parameter))
                            {
                                StringFormatter.WriteWarning("Its might be shim that removed the parameter {0} from parameters.xml. If you see this message remove the shim or fix the shim for this package", new object[] { entry.Name });
                            }
                            else if ((parameter.Tag & OptionFlags.Hidden) == 0)
                            {
                                target.SetWebValue(entry.Name, entry.Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The value is stored under the entry name that DeployContext.Store.GetResourcePath builds
        /// from provider and key, so later reads must use the same pair. An empty value is
        /// accepted; only null is rejected.
        /// </summary>
        public void SetProviderValue(string provider, string key, string value, string path)
        {
            if (String.IsNullOrEmpty(provider))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, new object[] { "provider" });
            }
            if (value == null)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, new object[] { "value" });
            }
            path = (path ?? String.Empty).Trim();
            lock (_syncRoot)
            {
                ConfigFileTransaction target;
                if (TryGetProvider(path, out target))
                {
                    string parameterEntryKey = DeployContext.Store.GetResourcePath(provider, key);
                    target.SetWebValue(parameterEntryKey, value);
                }
            }
        }

        /// <summary>
        /// Writes every parameter of the list into the path's transaction, creating entries as
        /// needed, then refreshes the syncer's values for that path once at the end.
        /// </summary>
        public void SetParameters(string path, AccessControlList parameters)
        {
            path = (path ?? String.Empty).Trim();
            lock (_syncRoot)
            {
                ConfigFileTransaction target;
                if (TryGetProvider(path, out target))
                {
                    foreach (SyncParameter parameter in parameters)
                    {
                        string entryValue = parameter.Value;
                        // A default that contains placeholders is evaluated again against the
                        // whole list, so a derived parameter follows the values it refers to;
                        // otherwise the parameter's own Value is written.
                        if (!String.IsNullOrEmpty(parameter.DefaultValue) && ProviderUtilities.ExtractPlaceholders(parameter.DefaultValue).Count > 0)
                        {
                            entryValue = SyncParameter.ReplaceTokens(parameter.DefaultValue, parameters);
                        }
                        ParameterEntry entry;
                        if (!target.TryGetWebItem(parameter.Name, out entry))
                        {
                            entry = new ParameterEntry(parameter.Name, entryValue);
                        }
                        else
                        {
                            // Keeps the path in the entry's settings equal to the new value, so
                            // the two do not drift apart.
                            if (entry.Settings != null)
                            {
                                entry.Settings.Path = entryValue;
                            }
                            entry.Value = entryValue;
                        }
                        target.ReplaceWebItem(entry);
                    }
                    DeployContext.RefreshEntryValues(path);
                }
            }
        }

        /// <summary>
        /// Adds a definition to the parameter list and sets its value in the path's transaction.
        /// Defaults with placeholders are rejected before the lock is taken, so nothing is added in
        /// that case.
        /// </summary>
        public void AddParameter(string path, SyncParameter parameter)
        {
            path = (path ?? String.Empty).Trim();
            if (!String.IsNullOrEmpty(parameter.DefaultValue) && ProviderUtilities.ExtractPlaceholders(parameter.DefaultValue).Count > 0)
            {
                throw new DeploymentErrorException(KeyCode.ParameterDefaultValueNotSupported);
            }
            lock (_syncRoot)
            {
                // The definition is added even if no transaction can be obtained for the path.
                AddParameterInternal(parameter);
                ConfigFileTransaction target;
                if (TryGetProvider(path, out target))
                {
                    ParameterEntry entry;
                    if (!target.TryGetWebItem(parameter.Name, out entry))
                    {
                        entry = new ParameterEntry(parameter.Name, parameter.Value);
                    }
                    else
                    {
                        entry.Value = parameter.Value;
                    }
                    target.ReplaceWebItem(entry);
                    DeployContext.RefreshEntryValues(path);
                }
            }
        }

        /// <summary>
        /// Writes a discovered database's connection details into the path's transaction. Null
        /// arguments are rejected, but an empty remote connection string is allowed.
        /// </summary>
        public void ApplyDatabaseSettings(DiscoveryEntry database, string remoteConnectionString, string path)
        {
            if (remoteConnectionString == null)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, new object[] { "remoteConnectionString" });
            }
            if (database == null)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, new object[] { "DatabaseInfo" });
            }

            path = (path ?? String.Empty).Trim();

            lock (_syncRoot)
            {
                ConfigFileTransaction target;
                if (TryGetProvider(path, out target))
                {
                    // With a templated ParamValue, each source's value is extracted from the
                    // remote connection string by matching it against that template, then stored
                    // under the source's name; sources that cannot be extracted are left
                    // unchanged.
                    if (!String.IsNullOrEmpty(database.ParamValue) && ProviderUtilities.ExtractPlaceholders(database.ParamValue).Count > 0)
                    {
                        foreach (DatabaseSource source in database.Sources)
                        {
                            string parameterValue;
                            if (ParseHelpers.TryExtractValue(source.Name, database.ParamValue, remoteConnectionString, out parameterValue))
                            {
                                target.SetWebValue(source.Name, parameterValue);

                                string pairedName;
                                // Paired names link admin and user credentials both ways, so
                                // writing the admin user name also writes the user name, and the
                                // same holds for passwords.
                                if (PairedNames.TryGetValue(source.Name, out pairedName))
                                {
                                    target.SetWebValue(pairedName, parameterValue);
                                }
                            }
                        }
                    }

                    // The full connection string is stored only when the parameter list defines
                    // ParamName.
                    if (((SettingsCollectionBase<SyncParameter>)ParameterEntryList).Contains(database.ParamName))
                    {
                        target.SetWebValue(database.ParamName, remoteConnectionString);
                    }
                }
            }
        }

        public void ApplyDatabaseInfo(DiscoveryEntry database)
        {
            if (database == null)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, new object[] { "DatabaseInfo" });
            }
            // When Description is not null and differs from ElementId, the default path receives
            // the description as ParamName's value and, for a single-source database, ElementId as
            // the source's value. Otherwise ApplyDatabaseSettings runs with empty strings.
            if (!String.Equals(database.Description, database.ElementId, StringComparison.OrdinalIgnoreCase) && database.Description != null)
            {
                lock (_syncRoot)
                {
                    ConfigFileTransaction target;
                    if (TryGetProvider(String.Empty, out target))
                    {
                        if (((SettingsCollectionBase<SyncParameter>)ParameterEntryList).Contains(database.ParamName))
                        {
                            target.SetWebValue(database.ParamName, database.Description);
                        }

                        if (database.Sources.Count == 1 && database.ElementId != null)
                        {
                            target.SetWebValue(database.Sources[0].Name, database.ElementId);
                        }
                    }
                }
            }
            else
            {
                ApplyDatabaseSettings(database, String.Empty, String.Empty);
            }
        }

        public void SetDirective(string provider, string key, string name, string value)
        {
            SetDirectiveFor(provider, key, name, value, String.Empty);
        }

        /// <summary>
        /// The path only decides whether a transaction exists; the directive itself is written
        /// through DeployContext.Store, not into that transaction.
        /// </summary>
        public void SetDirectiveFor(string provider, string key, string name, string value, string path)
        {
            path = (path ?? String.Empty).Trim();
            lock (_syncRoot)
            {
                ConfigFileTransaction target;
                if (TryGetProvider(path, out target))
                {
                    DeployContext.Store.SetResourceValue(provider, key, name, value);
                }
            }
        }

        /// <summary>
        /// Each ParameterItem resource names a parameter through its Value, and that parameter
        /// receives appPath in the path's transaction. An empty appPath leaves all values
        /// unchanged.
        /// </summary>
        public void SetAppPathForParameters(string appPath, string path)
        {
            if (String.IsNullOrEmpty(appPath))
            {
                return;
            }
            path = (path ?? String.Empty).Trim();
            lock (_syncRoot)
            {
                ConfigFileTransaction target;
                if (TryGetProvider(path, out target))
                {
                    foreach (ParameterItem item in DeployContext.Store.ResourcesOf<ParameterItem>())
                    {
                        target.SetWebValue(item.Value, appPath);
                    }
                }
            }
        }

        public string ResolveAppPath(string path)
        {
            return ProviderUtilities.ReplaceAppPathPrefix(path, this);
        }

        /// <summary>
        /// Collects the flags for the next scan: after a watcher error every area is rescanned, and
        /// a newer web.config adds WebConfig and ConnectionStrings. Flags that the watcher handlers
        /// have already gathered in SyncFlags are kept.
        /// </summary>
        public IList<DiscoveryEntry> LoadDatabases(string search, out List<Exception> ignoredErrors)
        {
            if (_watcherFailed)
            {
                DeployContext.SyncFlags = DeployOptions.All;
            }
            if (HasWebConfigChanged())
            {
                DeployContext.SyncFlags |= DeployOptions.WebConfig;
                DeployContext.SyncFlags |= DeployOptions.ConnectionStrings;
            }
            return LoadDatabasesWithFlags(search, DeployContext.SyncFlags, out ignoredErrors);
        }

        /// <summary>
        /// Runs one discovery with the given flags, caches and returns the resulting list, and
        /// hands back the syncer's errors through ignoredErrors.
        /// </summary>
        public IList<DiscoveryEntry> LoadDatabasesWithFlags(string search, DeployOptions flags, out List<Exception> ignoredErrors)
        {
            lock (_syncRoot)
            {
                // Only on the first call: starts watching the root and records web.config's
                // current write time as the baseline for HasWebConfigChanged.
                if (_databaseInfoCache == null)
                {
                    InitializeFileSystemWatcher();
                    UpdateWebConfigDate();
                }

                // The flags apply to this scan only. They are then cleared together with both
                // change markers, so the watcher handlers start collecting again for the next
                // call.
                DeployContext.SyncFlags = flags;
                _databaseInfoCache = DeployContext.GetEntries(search);
                ignoredErrors = DeployContext.Errors;
                DeployContext.SyncFlags = DeployOptions.None;
                _watcherFailed = false;
                _changeDetected = false;
            }
            // Commit runs after the lock is released and takes it again itself; if it throws, the
            // new cache has already been stored.
            Commit();
            return _databaseInfoCache;
        }

        /// <summary>
        /// Trims the path and returns the entries of its transaction, creating an empty transaction
        /// when none exists.
        /// </summary>
        public IEnumerable<ParameterEntry> GetParameterEntries(string path)
        {
            lock (_syncRoot)
            {
                path = (path ?? String.Empty).Trim();
                return GetOrCreateProvider(path).WebConfigStore;
            }
        }

        public void Commit()
        {
            lock (_syncRoot)
            {
                try
                {
                    // The store folder is created on demand, and the flag records it so that
                    // Rollback can remove it.
                    if (!DirectoryAccess.Exists(PhysicalPath))
                    {
                        DirectoryAccess.Create(PhysicalPath);
                        _createdStoreDirectory = true;
                    }
                }
                catch (IOException exception)
                {
                    // An IOException is ignored when its HRESULT says the folder already exists;
                    // any other IO error propagates.
                    if (!ComErrorHelper.HResultEquals(exception, NativeErrorCode.AlreadyExists))
                    {
                        throw;
                    }
                }
                try
                {
                    // The parameter list is saved only if it has been created, whereas Providers
                    // builds and loads the transactions from disk here if that has not happened
                    // yet.
                    if (_parameterEntryList != null)
                    {
                        _parameterEntryList.Commit();
                    }
                    foreach (ConfigFileTransaction provider in Providers.Values)
                    {
                        provider.Commit();
                    }
                }
                catch (Exception)
                {
                    // Any failure undoes the parameter list and every transaction, deletes the
                    // store folder when _createdStoreDirectory is set, and then rethrows the
                    // original exception.
                    Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns copies of all parameters. A parameter whose default refers to a name not seen
        /// earlier in the list is moved to the end. Example: with [A whose default refers to B, B],
        /// A is deferred and the result is [B, A]. Values are then filled in from the path's
        /// transaction.
        /// </summary>
        public IEnumerable<SyncParameter> GetParameters(string path)
        {
            AccessControlList parameters = new AccessControlList();
            SetCollection<string> knownNames = new SetCollection<string>(StringComparer.OrdinalIgnoreCase);
            List<SyncParameter> deferred = new List<SyncParameter>();
            foreach (SyncParameter parameter in Parameters)
            {
                List<string> placeholders = ProviderUtilities.ExtractPlaceholders(parameter.DefaultValue);
                if (placeholders.Count > 0 && !ContainsAll(placeholders, knownNames))
                {
                    deferred.Add(parameter);
                }
                else
                {
                    parameters.Add(new SyncParameter(parameter));
                }
                // The name is recorded after the check, so a default that refers to its own
                // parameter is deferred.
                knownNames.Add(parameter.Name);
            }
            // Deferred parameters are appended in their original order, in a single pass.
            foreach (SyncParameter parameter in deferred)
            {
                parameters.Add(new SyncParameter(parameter));
            }
            return ApplyProviderValues(path, parameters);
        }

        public string PhysicalPath
        {
            get
            {
                return _physicalPath;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Derives every path from the manager and the relative path; both arguments are required,
        /// and an empty relative path counts as missing.
        /// </summary>
        internal ParameterStore(IisExpressDeployer manager, string relativePath)
        {
            if (manager == null)
            {
                throw new ArgumentNullException("appDefinitionManager");
            }

            if (String.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentNullException("relativePath");
            }

            _syncRoot = new object();
            _changeDetected = true;
            _manager = manager;
            // The root path is expanded from the relative path using the manager's configuration
            // path and web server directory.
            _rootPath = ProviderUtilities.ExpandPathTemplate(relativePath, manager.ConfigurationPath, manager.WebServerDirectory);
            _relativePath = relativePath;
            _appName = ProviderUtilities.SanitizeFileName(relativePath);
            _physicalPath = PathHelper.CombinePaths(manager.WebDeployPath, _appName).Trim();
            // Content and site folders are the last and first segments of the relative path.
            _contentFolder = ProviderUtilities.GetLastSegment(relativePath);
            _siteFolder = ProviderUtilities.GetFirstSegment(relativePath);
            _watcherFailed = false;
            _databaseInfoCache = null;
        }

        /// <summary>
        /// Produces the XML provider manifest and, through the out list, the parameters that go
        /// with it, leaving out those tagged Generated. The manifest is built first; afterwards the
        /// out list gets values for the default path, a default database replacement and
        /// data-directory rewrites.
        /// </summary>
        internal string BuildParametersXml(string path, SkipDirectiveCollection skipDirectives, out AccessControlList parameters)
        {
            parameters = new AccessControlList();
            foreach (SyncParameter parameter in GetParameters(path))
            {
                if ((parameter.Tag & OptionFlags.Generated) != OptionFlags.Generated)
                {
                    parameters.Add(new SyncParameter(parameter));
                }
            }

            // Chooses whether the component attributes below follow the dbFullSql rules or the
            // dbMySql rules; it is set only when a provider of either kind is met.
            TimeoutLimit providerKind = TimeoutLimit.Unknown;
            StringBuilder sb = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(sb);
            try
            {
                // Root element of the manifest; each provider that is not skipped becomes a child
                // element with a path attribute followed by its component attributes.
                writer.WriteStartElement("DorvoDex.Continous");
                foreach (ProviderSettings settings in DeployContext.Store.GetSettings())
                {
                    string providerName = settings.ProviderKind.Name;
                    string providerPath = settings.Path;
                    if (IsSkipped(providerName, providerPath, skipDirectives))
                    {
                        continue;
                    }

                    foreach (SyncParameter parameter in parameters)
                    {
                        // New rules are collected first and added after the loop, because
                        // parameter.Entries is being enumerated.
                        List<SyncRule> newRules = new List<SyncRule>();
                        foreach (SyncRule rule in parameter.Entries)
                        {
                            if (ProviderUtilities.MatchesConnectionTarget(rule, providerName, providerPath, false))
                            {
                                string match = parameter.Value;
                                // When a parameter rule targets this provider, the manifest's path
                                // attribute takes the parameter's current value instead of the
                                // settings path.
                                providerPath = match;
                                if (DeploymentProviderRegistry.IsDatabaseProvider(providerName))
                                {
                                    // Every database provider escapes the value with
                                    // SqlScriptEscaper.Escape; dbFullSql also applies EscapeSql,
                                    // and an ArgumentException from that call is only traced, so
                                    // the once-escaped value is kept.
                                    match = SqlScriptEscaper.Escape(match);
                                    if (providerName.Equals("dbFullSql", StringComparison.OrdinalIgnoreCase))
                                    {
                                        try
                                        {
                                            match = SqlScriptEscaper.EscapeSql(match);
                                        }
                                        catch (ArgumentException exception)
                                        {
                                            Trace.TraceWarning(exception.Message);
                                        }
                                    }
                                }
                                SyncRule pathRule = new SyncRule(Phase.ProviderPath, rule.Scope, RegexHelper.EscapeSafe(match), rule.Tags);
                                // An identical rule that is already present is not added again, so
                                // repeated builds do not pile up duplicates.
                                if (!parameter.ContainsEntry(pathRule))
                                {
                                    newRules.Add(pathRule);
                                }
                            }
                        }
                        // A DatabaseConnection parameter with a value gets one database rule per
                        // existing rule scope, plus one rule with an empty scope.
                        if ((parameter.Tag & OptionFlags.DatabaseConnection) == OptionFlags.DatabaseConnection && !String.IsNullOrEmpty(parameter.Value))
                        {
                            foreach (SyncRule rule in parameter.Entries)
                            {
                                newRules.Add(ProviderUtilities.CreateDatabaseRule(parameter.Value, String.Empty, rule.Scope, false));
                            }
                            newRules.Add(ProviderUtilities.CreateDatabaseRule(parameter.Value, String.Empty, String.Empty, false));
                        }
                        foreach (SyncRule rule in newRules)
                        {
                            parameter.AddEntry(rule);
                        }
                    }

                    writer.WriteStartElement(providerName);
                    writer.WriteAttributeString("path", providerPath);
                    if (String.Equals(settings.ProviderKind.Name, "dbFullSql", StringComparison.OrdinalIgnoreCase))
                    {
                        providerKind = TimeoutLimit.DbFullSql;
                    }
                    else if (String.Equals(providerName, "dbMySql", StringComparison.OrdinalIgnoreCase))
                    {
                        providerKind = TimeoutLimit.DbMySql;
                    }
                    foreach (ComponentSetting component in settings.Components)
                    {
                        string defaultValue;
                        // For dbFullSql, CopyAllLogins and CopyAllUsers are written with the fixed
                        // "true" instead of the component's own value, except that CopyAllLogins
                        // becomes "false" when targetDatabaseEngineType is SQLAzureDatabase.
                        if (providerKind == TimeoutLimit.DbFullSql && ScriptingDefaults.TryGetValue(component.Name, out defaultValue))
                        {
                            ComponentSetting engineType;
                            if (String.Equals(component.Name, "CopyAllLogins", StringComparison.OrdinalIgnoreCase) && settings.Components.TryGetItem("targetDatabaseEngineType", out engineType) && engineType.Value != null && String.Equals(engineType.Value.ToString(), "SQLAzureDatabase", StringComparison.OrdinalIgnoreCase))
                            {
                                writer.WriteAttributeString(component.Name, "false");
                            }
                            else
                            {
                                writer.WriteAttributeString(component.Name, defaultValue);
                            }
                        }
                        else if (providerKind != TimeoutLimit.DbMySql || !MySqlExcludedOptions.Contains(component.Name))
                        {
                            if (component.Value != null)
                            {
                                writer.WriteAttributeString(component.Name, component.Value.ToString());
                            }
                        }
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            finally
            {
                // Disposing the writer flushes it, which has to happen before the builder's text
                // is read.
                if (writer != null)
                {
                    ((IDisposable)writer).Dispose();
                }
            }

            // Values are filled in after the new rules have been added, using the default path's
            // transaction.
            parameters = ApplyProviderValues(String.Empty, parameters);
            parameters.Add(ProviderUtilities.CreateDefaultDatabaseReplacement());
            foreach (DiscoveryEntry database in DeployContext.PopulateEntryPaths(String.Empty, new List<DiscoveryEntry>()))
            {
                string connectionString = parameters[database.ParamName].Value;
                // For a dbFullSql connection string that contains |DataDirectory|, the first
                // source whose value also contains it receives the original string, while the
                // connection parameter gets the data directory resolved against AppDataFolder.
                if (database.ProviderKind == TimeoutLimit.DbFullSql && HasDataDirectory(connectionString))
                {
                    string sourceName = null;
                    foreach (DatabaseSource source in database.Sources)
                    {
                        string sourceValue = parameters[source.Name].Value;
                        if (HasDataDirectory(sourceValue))
                        {
                            sourceName = source.Name;
                            break;
                        }
                    }
                    parameters[database.ParamName].Value = ProviderUtilities.ResolveDataDirectoryConnection(connectionString, AppDataFolder);
                    if (!String.IsNullOrEmpty(sourceName))
                    {
                        parameters[sourceName].Value = connectionString;
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the source-side manifest from the stored settings paths. dbFullSql paths have
        /// their data directory resolved, and an EnforceScriptingOptions component is always
        /// written as "true".
        /// </summary>
        internal string BuildSourceXml(SkipDirectiveCollection skipDirectives)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(sb);
            try
            {
                writer.WriteStartElement("DorvoDex.Continous");
                foreach (ProviderSettings settings in DeployContext.Store.GetSettings())
                {
                    string providerName = settings.ProviderKind.Name;
                    string providerPath = settings.Path;
                    if (!IsSkipped(providerName, providerPath, skipDirectives))
                    {
                        if (String.Equals(providerName, "dbFullSql", StringComparison.OrdinalIgnoreCase))
                        {
                            providerPath = ProviderUtilities.ResolveDataDirectoryConnection(providerPath, AppDataFolder);
                        }
                        writer.WriteStartElement(providerName);
                        writer.WriteAttributeString("path", providerPath);
                        foreach (ComponentSetting component in settings.Components)
                        {
                            if (String.Equals(providerName, "dbFullSql", StringComparison.OrdinalIgnoreCase) && EnforcedScriptingOptions.ContainsKey(component.Name))
                            {
                                writer.WriteAttributeString(component.Name, EnforcedScriptingOptions[component.Name]);
                            }
                            else if (component.Value != null)
                            {
                                // As in BuildParametersXml, MySQL delimiter options are left out
                                // and null values are skipped.
                                if (!String.Equals(providerName, "dbMySql", StringComparison.OrdinalIgnoreCase) || !MySqlExcludedOptions.Contains(component.Name))
                                {
                                    writer.WriteAttributeString(component.Name, component.Value.ToString());
                                }
                            }
                        }
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
            finally
            {
                if (writer != null)
                {
                    ((IDisposable)writer).Dispose();
                }
            }
            return sb.ToString();
        }

        internal void AddParameterInternal(SyncParameter parameter)
        {
            ((SettingsCollectionBase<SyncParameter>)ParameterEntryList).Add(parameter);
        }

        /// <summary>
        /// Seeds the store with one IisApp parameter named ProviderUtilities.UniqueParameterName.
        /// Its ProviderPath rule on iisApp matches the literal "|AppPath|" token, and RelativePath
        /// becomes its value in the default path, which is then committed.
        /// </summary>
        internal ParameterStore InitializeDefaults()
        {
            TimeoutLimit providerKind = TimeoutLimit.IisApp;
            ProviderSettings settings = ProviderUtilities.CreateEntry(providerKind.ToString(), RelativePath);
            OptionFlags tags = OptionFlags.IisApp;
            SyncParameter parameter = new SyncParameter(ProviderUtilities.UniqueParameterName, "Parameter for web application", "Parameter for web application", String.Empty, tags.ToString(), true);
            SyncRule rule = new SyncRule(Phase.ProviderPath, "iisApp", "|AppPath|", tags.ToString());
            parameter.AddEntry(rule);
            ((SettingsCollectionBase<SyncParameter>)ParameterEntryList).Add(parameter);
            ParameterEntry entry = new ParameterEntry(parameter.Name, RelativePath, settings);
            UpdateEntry(entry, String.Empty);
            Commit();
            return this;
        }

        /// <summary>
        /// Returns the existing transaction or creates one; false is possible only when
        /// CreateProvider finds the path already registered.
        /// </summary>
        internal bool TryGetProvider(string path, out ConfigFileTransaction provider)
        {
            if (Providers.TryGetValue(path, out provider))
            {
                return true;
            }
            provider = CreateProvider(path);
            if (provider != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Changes and returns the same list: a stored value wins, and otherwise the default with
        /// its tokens replaced from this list is used. Values set earlier in this loop are visible
        /// to later token replacements, which is why GetParameters moves dependent parameters to
        /// the end.
        /// </summary>
        internal AccessControlList ApplyProviderValues(string path, AccessControlList parameters)
        {
            if (path == null)
            {
                path = String.Empty;
            }
            path = path.Trim();
            ConfigFileTransaction provider;
            if (TryGetProvider(path, out provider))
            {
                foreach (SyncParameter parameter in parameters)
                {
                    string value;
                    if (provider.TryGetWebValue(parameter.Name, out value))
                    {
                        parameter.Value = value;
                    }
                    else
                    {
                        parameter.Value = SyncParameter.ReplaceTokens(parameter.DefaultValue, parameters);
                    }
                }
            }
            return parameters;
        }

        /// <summary>
        /// Disposes the parameter list, every transaction and the watcher. Transactions are visited
        /// only if they were created, so nothing is loaded from disk here.
        /// </summary>
        internal void ReleaseResources()
        {
            if (_parameterEntryList != null)
            {
                _parameterEntryList.Dispose();
                _parameterEntryList = null;
            }
            if (_providers != null)
            {
                foreach (ConfigFileTransaction provider in Providers.Values)
                {
                    provider.Dispose();
                }
            }
            if (_watcher != null)
            {
                _watcher.Dispose();
            }
        }

        internal string RootPath
        {
            get
            {
                return _rootPath;
            }
        }

        internal string SiteFolder
        {
            get
            {
                return _siteFolder;
            }
        }

        internal string ContentFolder
        {
            get
            {
                return _contentFolder;
            }
        }

        /// <summary>
        /// The dictionary is assigned before LoadProviders runs, because CreateProvider writes
        /// straight into _providers.
        /// </summary>
        internal Dictionary<string, ConfigFileTransaction> Providers
        {
            get
            {
                if (_providers == null)
                {
                    _providers = new Dictionary<string, ConfigFileTransaction>(StringComparer.OrdinalIgnoreCase);
                    LoadProviders();
                }
                return _providers;
            }
        }

        internal ParameterEntryStore ParameterEntryList
        {
            get
            {
                if (_parameterEntryList == null)
                {
                    _parameterEntryList = new ParameterEntryStore(this, PhysicalPath);
                }
                return _parameterEntryList;
            }
        }

        /// <summary>
        /// Built once and cached, even when empty. For each of the four credential tags, the last
        /// parameter carrying that tag is remembered; only when all four are found are the names
        /// linked both ways, for example {AU→U, U→AU, AP→UP, UP→AP}.
        /// </summary>
        internal Dictionary<string, string> PairedNames
        {
            get
            {
                if (_pairedNames == null)
                {
                    _pairedNames = new Dictionary<string, string>();
                    string adminUserName = String.Empty;
                    string userName = String.Empty;
                    string adminPassword = String.Empty;
                    string userPassword = String.Empty;
                    foreach (SyncParameter parameter in ParameterEntryList)
                    {
                        // The else-if chain means a parameter carrying several of these tags
                        // counts only for the first tag that matches.
                        if ((parameter.Tag & OptionFlags.DbAdminUsername) == OptionFlags.DbAdminUsername)
                        {
                            adminUserName = parameter.Name;
                        }
                        else if ((parameter.Tag & OptionFlags.DbUsername) == OptionFlags.DbUsername)
                        {
                            userName = parameter.Name;
                        }
                        else if ((parameter.Tag & OptionFlags.DbAdminPassword) == OptionFlags.DbAdminPassword)
                        {
                            adminPassword = parameter.Name;
                        }
                        else if ((parameter.Tag & OptionFlags.DbUserPassword) == OptionFlags.DbUserPassword)
                        {
                            userPassword = parameter.Name;
                        }
                    }
                    if (!String.IsNullOrEmpty(adminUserName) && !String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(adminPassword) && !String.IsNullOrEmpty(userPassword))
                    {
                        _pairedNames.Add(adminUserName, userName);
                        _pairedNames.Add(userName, adminUserName);
                        _pairedNames.Add(adminPassword, userPassword);
                        _pairedNames.Add(userPassword, adminPassword);
                    }
                }
                return _pairedNames;
            }
        }

        /// <summary>
        /// Created on first use and bound to this store.
        /// </summary>
        internal ConnectionStringSyncer DeployContext
        {
            get
            {
                if (_deployContext == null)
                {
                    _deployContext = new ConnectionStringSyncer(this);
                }
                return _deployContext;
            }
        }

        /// <summary>
        /// True when any rule of the parameter has the ProviderPath kind.
        /// </summary>
        internal static bool HasIisAppParameter(SyncParameter parameter)
        {
            foreach (SyncRule rule in parameter.Entries)
            {
                if (rule.Kind == Phase.ProviderPath)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a copy that passes source.Name twice to the constructor, allows an empty value
        /// and keeps the current value.
        /// </summary>
        internal SyncParameter CloneParameter(SyncParameter source)
        {
            SyncParameter clone = new SyncParameter(source.Name, source.Name, source.Description3, source.DefaultValue, source.Tags, true);
            clone.Validation = new ValidationRule(ProviderFlags.AllowEmpty, (string)null);
            clone.Value = source.Value;
            foreach (SyncRule rule in source.Entries)
            {
                string match = rule.Match;
                // For dbFullSql ProviderPath rules, when the unescaped match contains an
                // AttachDBFilename, the data directory is resolved against AppDataFolder and the
                // result is escaped again for matching.
                if (rule.Kind == Phase.ProviderPath && String.Equals(rule.Scope, "dbFullSql", StringComparison.OrdinalIgnoreCase) && !String.IsNullOrEmpty(match) && !String.IsNullOrEmpty(ParseHelpers.GetConnectionValue("AttachDBFilename", RegexHelper.UnescapePattern(match))))
                {
                    match = ProviderUtilities.ResolveDataDirectoryConnection(RegexHelper.UnescapePattern(match), AppDataFolder);
                    match = RegexHelper.EscapeSafe(match);
                }
                clone.AddEntry(new SyncRule(rule.Kind, rule.Scope, match, rule.Tags));
            }
            return clone;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Case-insensitive check for the |DataDirectory| token; null or empty values give false.
        /// </summary>
        private bool HasDataDirectory(string value)
        {
            if (!String.IsNullOrEmpty(value) && value.IndexOf("|DataDirectory|", StringComparison.OrdinalIgnoreCase) > -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An empty list of names counts as fully known.
        /// </summary>
        private static bool ContainsAll(List<string> names, SetCollection<string> knownNames)
        {
            foreach (string name in names)
            {
                if (!knownNames.Contains(name))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each subfolder of the store becomes a transaction keyed by its folder label; when the
        /// store folder is missing, the map stays empty.
        /// </summary>
        private void LoadProviders()
        {
            if (!String.IsNullOrEmpty(PhysicalPath) && Directory.Exists(PhysicalPath))
            {
                string[] directories = Directory.GetDirectories(PhysicalPath);
                for (int i = 0; i < directories.Length; i++)
                {
                    ProviderFolder folder = new ProviderFolder(directories[i]);
                    CreateProvider(folder.Label);
                }
            }
        }

        /// <summary>
        /// Returns null when the path is already registered, so callers look the path up before
        /// calling this.
        /// </summary>
        private ConfigFileTransaction CreateProvider(string path)
        {
            ConfigFileTransaction provider = null;
            if (!_providers.ContainsKey(path))
            {
                provider = new ConfigFileTransaction(this, PhysicalPath, path);
                _providers.Add(path, provider);
            }
            return provider;
        }

        /// <summary>
        /// A provider is skipped when any directive matches all of its rules for that provider name
        /// and path.
        /// </summary>
        private static bool IsSkipped(string providerName, string path, SkipDirectiveCollection skipDirectives)
        {
            foreach (SkipDirectiveSet directive in skipDirectives)
            {
                if (directive.MatchesAllRules(providerName, path))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Undoes the parameter list and every transaction; the folder is deleted only when this
        /// store created it.
        /// </summary>
        private void Rollback()
        {
            if (_parameterEntryList != null)
            {
                _parameterEntryList.Rollback();
            }
            foreach (ConfigFileTransaction provider in Providers.Values)
            {
                provider.Rollback();
            }
            if (_createdStoreDirectory)
            {
                DirectoryAccess.Delete(PhysicalPath, true);
            }
        }

        /// <summary>
        /// Looks up the transaction by the host name that ProviderUtilities derives from the path;
        /// TryGetProvider creates one under that name when it is missing.
        /// </summary>
        private ConfigFileTransaction GetOrCreateProvider(string path)
        {
            path = (path ?? String.Empty).Trim();
            string hostName = ProviderUtilities.GetHostName(path);
            ConfigFileTransaction provider;
            if (!TryGetProvider(hostName, out provider))
            {
                provider = new ConfigFileTransaction(this, PhysicalPath, path);
                Providers[path] = provider;
            }
            return provider;
        }

        /// <summary>
        /// Watches the whole tree under RootPath for name, attribute, size, write and creation-time
        /// changes, and clears the failure flag.
        /// </summary>
        private void InitializeFileSystemWatcher()
        {
            _watcher = new FileSystemWatcher(RootPath);
            _watcher.IncludeSubdirectories = true;
            _watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime;
            _watcher.Changed += new FileSystemEventHandler(OnFileChanged);
            _watcher.Created += new FileSystemEventHandler(OnFileCreated);
            _watcher.Error += new ErrorEventHandler(OnWatcherError);
            _watcher.Renamed += new RenamedEventHandler(OnFileRenamed);
            _watcher.Deleted += new FileSystemEventHandler(OnFileDeleted);
            _watcher.EnableRaisingEvents = true;
            _watcherFailed = false;
        }

        /// <summary>
        /// Records the baseline for HasWebConfigChanged; a missing file records DateTime.MinValue,
        /// so any later file counts as newer.
        /// </summary>
        private void UpdateWebConfigDate()
        {
            if (File.Exists(WebConfigFullPath))
            {
                FileEntry info = new FileEntry(WebConfigFullPath);
                _webConfigWriteTime = info.LastWriteTime;
            }
            else
            {
                _webConfigWriteTime = DateTime.MinValue;
            }
        }

        private string WebConfigFullPath
        {
            get
            {
                return WindowsPathHelper.CombineWindowsPath(RootPath, WebConfigFilename);
            }
        }

        /// <summary>
        /// Moves the stored time forward when the file is newer, so each change is reported once. A
        /// missing web.config reports no change.
        /// </summary>
        private bool HasWebConfigChanged()
        {
            if (!File.Exists(WebConfigFullPath))
            {
                return false;
            }

            FileEntry info = new FileEntry(WebConfigFullPath);

            if (info.LastWriteTime > _webConfigWriteTime)
            {
                _webConfigWriteTime = info.LastWriteTime;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Between loads, only the first relevant event sets flags. A file that matches a pending
        /// task adds that task's flags; otherwise a tracked directory adds Files.
        /// </summary>
        private void TrackChange(string path)
        {
            if (!_changeDetected)
            {
                DeployOptions flags;
                if (DeployContext.PendingTasks.TryMatchFile(path, out flags))
                {
                    _changeDetected = true;
                    DeployContext.SyncFlags |= flags;
                    return;
                }
                if (DeployContext.PendingTasks.IsTrackedDirectory(path))
                {
                    _changeDetected = true;
                    DeployContext.SyncFlags |= DeployOptions.Files;
                }
            }
        }

        /// <summary>
        /// Uses the default case-sensitive comparer, so component names must match these keys
        /// exactly.
        /// </summary>
        private Dictionary<string, string> ScriptingDefaults
        {
            get
            {
                if (_scriptingOptions == null)
                {
                    _scriptingOptions = new Dictionary<string, string>();
                    _scriptingOptions["CopyAllLogins"] = "true";
                    _scriptingOptions["CopyAllUsers"] = "true";
                }
                return _scriptingOptions;
            }
        }

        private Dictionary<string, string> EnforcedScriptingOptions
        {
            get
            {
                if (_enforcedScriptingOptions == null)
                {
                    _enforcedScriptingOptions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    _enforcedScriptingOptions["EnforceScriptingOptions"] = "true";
                }
                return _enforcedScriptingOptions;
            }
        }

        private SetCollection<string> MySqlExcludedOptions
        {
            get
            {
                if (_mySqlExcludedOptions == null)
                {
                    _mySqlExcludedOptions = new SetCollection<string>(StringComparer.OrdinalIgnoreCase);
                    _mySqlExcludedOptions.Add("commandDelimiter");
                    _mySqlExcludedOptions.Add("removeCommandDelimiter");
                }
                return _mySqlExcludedOptions;
            }
        }

        #endregion

        #region Event Handlers

        private void OnFileCreated(object sender, FileSystemEventArgs e)
        {
            TrackChange(e.FullPath);
        }

        /// <summary>
        /// The old path is checked first; the new path is checked only if the old one did not
        /// already register a change.
        /// </summary>
        private void OnFileRenamed(object sender, RenamedEventArgs e)
        {
            TrackChange(e.OldFullPath);
            if (!_changeDetected)
            {
                TrackChange(e.FullPath);
            }
        }

        private void OnWatcherError(object sender, ErrorEventArgs e)
        {
            _watcherFailed = true;
        }

        /// <summary>
        /// Changed events on a tracked directory are ignored; only a file that matches a pending
        /// task sets flags.
        /// </summary>
        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            DeployOptions flags;
            if (!_changeDetected && !DeployContext.PendingTasks.IsTrackedDirectory(e.FullPath) && DeployContext.PendingTasks.TryMatchFile(e.FullPath, out flags))
            {
                _changeDetected = true;
                DeployContext.SyncFlags |= flags;
            }
        }

        private void OnFileDeleted(object sender, FileSystemEventArgs e)
        {
            TrackChange(e.FullPath);
        }

        #endregion
    }
}
