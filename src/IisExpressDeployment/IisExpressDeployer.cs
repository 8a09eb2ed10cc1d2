/*
 * Manages per-application parameter stores that live as folders under a "Web Deploy" directory
 * beside an IIS Express configuration, and turns them into Web Deploy sync sources. Importing a
 * package takes four steps. ReadPackage reads the package's child providers into path rules and
 * keeps the parameters that pass the database filter. BuildApplicationFromItems rebuilds the store
 * from those, and the package content is then extracted into the application's physical path
 * before a final commit. Lookups go through a static dictionary guarded by a static lock, so every
 * deployer instance shares one cache keyed by application path; a store is loaded from disk on
 * first lookup and upgraded once if only a legacy manifest.xml is found. Rename, delete and
 * Dispose drop cache entries and call ReleaseResources on the stores they remove.
 */
namespace IisExpressDeployment
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Xml;
    using System.Xml.XPath;
    using Archiving2;
    using DatabaseDiscovery;
    using Deployment.Connections2;
    using Deployment.Options;
    using Deployment.Resources;
    using Deployment.Settings;
    using Deployment.SyncParameters;
    using Deployment2;
    using DeployUtilities;
    using Discovery;
    using Keys;
    using Limits;
    using Microsoft.Web.Deployment;
    using Options.Flags;
    using PathRules;
    using Phases;
    using Providers;
    using ServerConfiguration;
    using SyncRules;
    using Validation;
    using WebDeployment.Store;
    using XmlUtilities;
    using fy;
    using d;
    using ip;
    using kr;
    using vr;
    using wp;
    using qk;

    /// <summary>
    /// Construction checks that the schema folder and applicationHost.config exist, so an instance
    /// that was built points at an existing configuration; disposing any instance releases every
    /// cached store, including stores opened through other instances.
    /// </summary>
    public sealed class IisExpressDeployer : IDisposable
    {
        private static string _defaultWebServerDirectory;

        private static string _defaultConfigurationPath;

        /// <summary>
        /// Guards _applications; every method that reads or changes the cache enters it with
        /// Monitor.Enter and exits in finally only when lockTaken was set.
        /// </summary>
        private static object _syncRoot;

        /// <summary>
        /// Union of every database-related tag, built by DatabaseTagMask; a parameter carrying any
        /// of these bits counts as database-specific in IsParameterIncluded.
        /// </summary>
        private static OptionFlags _databaseTagMask;

        private static OptionFlags _sqlOptions;

        private static OptionFlags _sqlCeOptions;

        private static OptionFlags _mySqlOptions;

        /// <summary>
        /// Filled on first read of WebDeployPath and kept for this instance.
        /// </summary>
        private string _webDeployPath;

        /// <summary>
        /// Static, so one cache serves all instances; keys are the application path exactly as
        /// passed in, compared with the default ordinal, case-sensitive string comparer.
        /// </summary>
        private static Dictionary<string, ParameterStore> _applications;

        /// <summary>
        /// Holds the configuration and web server directories; the schema and
        /// applicationHost.config paths are derived from these two values.
        /// </summary>
        private ConfigurationPaths _configurationPaths = new ConfigurationPaths();

        static IisExpressDeployer()
        {
            // Zero marks the lazily computed masks as not yet built; the MySQL set is fixed here
            // and holds only the MySql flag, without the connection-string flag that the SQL and
            // SQL CE sets include.
            _databaseTagMask = 0;
            _sqlOptions = 0;
            _sqlCeOptions = 0;
            _mySqlOptions = OptionFlags.MySql;
            _applications = new Dictionary<string, ParameterStore>();
            _syncRoot = new object();
        }

        /// <summary>
        /// Uses Documents\IISExpress\config and Program Files\IIS Express, and throws from the
        /// other constructor if either lacks the expected folder or file.
        /// </summary>
        public IisExpressDeployer()
            : this(DefaultConfigurationPath, DefaultWebServerDirectory)
        {
        }

        /// <summary>
        /// Example: ("C:\cfg", "C:\iisx") requires the folder C:\iisx\config\schema and the file
        /// C:\cfg\applicationHost.config; otherwise a DeploymentException names the missing path.
        /// </summary>
        public IisExpressDeployer(string configurationPath, string webServerDirectory)
        {
            if (string.IsNullOrEmpty(configurationPath))
            {
                throw new DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, "configurationPath");
            }

            if (string.IsNullOrEmpty(webServerDirectory))
            {
                throw new DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, "webServerDirectory");
            }

            // Both values must be stored before the checks below, because SchemaPath and
            // ApplicationHostConfigPath are computed from them.
            _configurationPaths.ConfigurationPath = configurationPath;
            _configurationPaths.WebServerDirectory = webServerDirectory;

            if (!DirectoryAccess.Exists(_configurationPaths.SchemaPath))
            {
                throw new DeploymentException(StringResources.DirectoryNotFoundException, _configurationPaths.SchemaPath);
            }

            if (!FileOperations.FileExists(_configurationPaths.ApplicationHostConfigPath))
            {
                throw new DeploymentException(StringResources.FileNotFound_FileName, _configurationPaths.ApplicationHostConfigPath);
            }
        }

        public string ConfigurationPath
        {
            get
            {
                return _configurationPaths.ConfigurationPath;
            }
        }

        public string WebServerDirectory
        {
            get
            {
                return _configurationPaths.WebServerDirectory;
            }
        }

        internal string AppHostConfigPath
        {
            get
            {
                return _configurationPaths.ApplicationHostConfigPath;
            }
        }

        /// <summary>
        /// Store root, "Web Deploy" under ConfigurationPath; each application definition is a
        /// subfolder named by the sanitized application path.
        /// </summary>
        internal string WebDeployPath
        {
            get
            {
                if (string.IsNullOrEmpty(_webDeployPath))
                {
                    _webDeployPath = PathUtilities.PathHelper.CombinePaths(ConfigurationPath, "Web Deploy");
                }

                return _webDeployPath;
            }
        }

        /// <summary>
        /// Computed on first read and cached in a static field shared by all instances.
        /// </summary>
        private static string DefaultConfigurationPath
        {
            get
            {
                if (string.IsNullOrEmpty(_defaultConfigurationPath))
                {
                    _defaultConfigurationPath = Paths2.PathHelper.CombineWindowsPath(
                        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), @"IISExpress\config");
                }

                return _defaultConfigurationPath;
            }
        }

        private static string DefaultWebServerDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(_defaultWebServerDirectory))
                {
                    _defaultWebServerDirectory = Paths2.PathHelper.CombineWindowsPath(Paths2.PathHelper.ProgramFilesPath, "IIS Express");
                }

                return _defaultWebServerDirectory;
            }
        }

        /// <summary>
        /// Built on first read, relying on zero meaning unset; a parameter tagged DbName, for
        /// instance, intersects this mask and is therefore filtered by database family.
        /// </summary>
        private static OptionFlags DatabaseTagMask
        {
            get
            {
                if (_databaseTagMask == 0)
                {
                    _databaseTagMask = OptionFlags.Database;
                    _databaseTagMask = _databaseTagMask
                        | OptionFlags.MySqlConnectionString
                        | OptionFlags.MySql
                        | OptionFlags.SqlConnectionString
                        | OptionFlags.Sql
                        | OptionFlags.SqlCeConnectionString
                        | OptionFlags.SqlCe
                        | OptionFlags.DbConnectionString
                        | OptionFlags.DbAdminPassword
                        | OptionFlags.DbAdminUsername
                        | OptionFlags.DbUserPassword
                        | OptionFlags.DbUsername
                        | OptionFlags.DbName
                        | OptionFlags.DbServer;
                }

                return _databaseTagMask;
            }
        }

        /// <summary>
        /// Chosen family for Sql imports: a parameter is kept if it carries Sql or
        /// SqlConnectionString.
        /// </summary>
        private static OptionFlags SqlOptions
        {
            get
            {
                if (_sqlOptions == 0)
                {
                    _sqlOptions = OptionFlags.Sql | OptionFlags.SqlConnectionString;
                }

                return _sqlOptions;
            }
        }

        private static OptionFlags SqlCeOptions
        {
            get
            {
                if (_sqlCeOptions == 0)
                {
                    _sqlCeOptions = OptionFlags.SqlCe | OptionFlags.SqlCeConnectionString;
                }

                return _sqlCeOptions;
            }
        }

        /// <summary>
        /// Checks the inputs, wraps the stream in DiscoveryResources and lets
        /// ConnectionStringSyncer resolve a resource id against the application's physical path.
        /// </summary>
        public string LoadDiscoveryFile(Stream discoveryFile, string physicalPathOfApp)
        {
            if (null == discoveryFile)
            {
                throw new DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, "discoveryFile");
            }

            if (string.IsNullOrEmpty(physicalPathOfApp))
            {
                throw new DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, "physicalPathOfApp");
            }

            return ConnectionStringSyncer.ResolveResourceId(new DiscoveryResources(discoveryFile), physicalPathOfApp);
        }

        /// <summary>
        /// Import without an explicit connection string or provider value; both are passed as empty
        /// strings.
        /// </summary>
        public ParameterStore ImportApplication(string pathToZipFile, string applicationPath, OptionFlags options)
        {
            return ImportApplicationWithOptions(pathToZipFile, applicationPath, options, string.Empty, string.Empty);
        }

        /// <summary>
        /// Rebuilds the named application's store from a package and extracts the package content.
        /// options selects which database family of parameters to keep. When connectionString is
        /// given, it is applied to each discovered database entry and recorded as the database
        /// provider's value.
        /// </summary>
        public ParameterStore ImportApplicationWithOptions(
            string pathToZipFile,
            string applicationPath,
            OptionFlags options,
            string connectionString,
            string providerValue)
        {
            if (string.IsNullOrEmpty(pathToZipFile))
            {
                throw new DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, "pathToZipFile");
            }

            AccessControlList parameters;

            OptionFlags choice;
            // The family is picked by the first tag found in the order Sql, SqlCe, MySql, so
            // options = Sql|MySql selects SqlOptions. Zero keeps no database-tagged parameters,
            // and any other nonzero value without one of these tags throws InvalidDatabaseTag.
            if ((options & OptionFlags.Sql) == OptionFlags.Sql)
            {
                choice = SqlOptions;
            }
            else if ((options & OptionFlags.SqlCe) == OptionFlags.SqlCe)
            {
                choice = SqlCeOptions;
            }
            else if ((options & OptionFlags.MySql) == OptionFlags.MySql)
            {
                choice = _mySqlOptions;
            }
            else if (options == 0)
            {
                choice = 0;
            }
            else
            {
                throw new DeploymentErrorException(KeyCode.InvalidDatabaseTag, StringResources.SqlOrSqlCEOrMySqlTagRequired, options.ToString());
            }

            // ReadPackage fills parameters with the filtered package parameters and returns one
            // rule per child provider; BuildApplicationFromItems deletes any existing definition
            // for applicationPath before building the new one.
            List<PathRule> rules = ReadPackage(pathToZipFile, applicationPath, choice, out parameters);
            ParameterStore application = BuildApplicationFromItems(parameters, rules, applicationPath, true);
            // All deploy options are enabled on the rebuilt store's context before database
            // settings and unregistered sources are processed.
            application.DeployContext.SyncFlags = DeployOptions.All;

            // Every discovery entry gets database settings even when connectionString is empty;
            // only the provider value below depends on a connection string being supplied.
            foreach (DiscoveryEntry entry in application.DeployContext.GetEntries(string.Empty))
            {
                application.ApplyDatabaseSettings(entry, entry.ElementId, connectionString);
            }

            if (!string.IsNullOrEmpty(connectionString))
            {
                application.SetProviderValue(TimeoutLimit.DatabaseProvider.ToString(), string.Empty, providerValue, connectionString);
            }

            application.DeployContext.ProcessUnregisteredSources();

            // The package file is opened again, this time as a DeploymentPackage, to extract its
            // content into the rebuilt store's PhysicalPath; the using block disposes it
            // afterwards.
            using (DeploymentPackage package = new DeploymentPackage(pathToZipFile, string.Empty))
            {
                package.Load2();
                package.ExtractTo(application.PhysicalPath);
            }

            // Saves the settings applied after the rebuild; BuildApplicationFromItems commits on
            // its own only when the package produced rules.
            application.Commit();
            return application;
        }

        /// <summary>
        /// Builds a manifest source whose path is the store's source XML, honouring the skip
        /// directives, and asks for invalid entries to be skipped. The store's parameters for
        /// computerName are attached to it. Throws when the definition is neither cached nor on
        /// disk.
        /// </summary>
        public SyncItem OpenSourceProvider(string applicationPath, DeploymentOptions options, string computerName)
        {
            if (string.IsNullOrEmpty(applicationPath))
            {
                throw new DeploymentException(StringResources.SiteNameNullOrEmpty);
            }

            if (string.IsNullOrEmpty(computerName))
            {
                throw new DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, "Computer Name");
            }

            if (options == null)
            {
                throw new DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, "DeploymentBaseOption");
            }

            // Normalizes the caller's machine name before it selects the store's parameter values
            // for that machine.
            computerName = ProviderUtilities.GetHostName(computerName);

            ParameterStore application;
            if (TryGetApplication(applicationPath, out application))
            {
                ProviderSettings settings = new ProviderSettings(TimeoutLimit.Manifest);
                settings.Path = application.BuildSourceXml(options.SkipDirectives);
                settings.Components["skipInvalid"].Value = true;
                return CreateSourceObject(settings, options, application, computerName);
            }

            throw new DeploymentException(StringResources.DeploymentStoreApplicationDefinitionDoesNotExist, applicationPath);
        }

        /// <summary>
        /// Any parameters the provider object was created with are replaced by the store's
        /// parameters in CopyParameters.
        /// </summary>
        private static SyncItem CreateSourceObject(ProviderSettings settings, DeploymentOptions options, ParameterStore application, string computerName)
        {
            SyncItem item = DeploymentProviderRegistry.GetObjectFromProviderOptions(settings, options);
            CopyParameters(item, application, computerName);
            return item;
        }

        /// <summary>
        /// Unlike CreateSourceObject, the parameters come from BuildParametersXml's out list and
        /// are added without skipping Internal ones or checking for duplicate names.
        /// </summary>
        private static SyncItem OpenParametersProvider(string computerName, DeploymentOptions options, ParameterStore application)
        {
            AccessControlList parameters;
            SyncItem item = DeploymentProviderRegistry.GetObjectByKindWithOptions(
                TimeoutLimit.Manifest,
                application.BuildParametersXml(computerName, options.SkipDirectives, out parameters),
                options);

            foreach (SyncParameter parameter in parameters)
            {
                item.Parameters.Add(new SyncParameter(parameter));
            }

            return item;
        }

        /// <summary>
        /// Runs the same checks as OpenSourceProvider. It then adds a setAcl object with an empty
        /// path to the caller's options, which changes that instance, and builds the source from
        /// the store's parameters XML.
        /// </summary>
        public SyncItem OpenProviderWithAcl(string applicationPath, DeploymentOptions options, string computerName)
        {
            if (string.IsNullOrEmpty(applicationPath))
            {
                throw new DeploymentException(StringResources.SiteNameNullOrEmpty);
            }

            if (string.IsNullOrEmpty(computerName))
            {
                throw new DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, "Computer Name");
            }

            if (options == null)
            {
                throw new DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, "DeploymentBaseOption");
            }

            computerName = ProviderUtilities.GetHostName(computerName);

            ParameterStore application;
            if (TryGetApplication(applicationPath, out application))
            {
                options.AddObjectWithPath("setAcl", string.Empty);
                return OpenParametersProvider(computerName, options, application);
            }

            throw new DeploymentException(StringResources.DeploymentStoreApplicationDefinitionDoesNotExist, applicationPath);
        }

        /// <summary>
        /// Fresh options carry this deployer's configuration and web server directories, so the
        /// provider reads the same configuration this instance was built with.
        /// </summary>
        public SyncItem OpenProvider(string applicationPath, string computerName)
        {
            DeploymentOptions options = new DeploymentOptions();
            options.ExtraParameters.ConfigurationPath = ConfigurationPath;
            options.ExtraParameters.WebServerDirectory = WebServerDirectory;
            return OpenSourceProvider(applicationPath, options, computerName);
        }

        /// <summary>
        /// Returns false for an empty path or when no store folder exists, and never creates a
        /// folder. A store found on disk is loaded and, if needed, upgraded from its legacy
        /// manifest. It is then cached, so later calls return the same instance.
        /// </summary>
        public bool TryGetApplication(string applicationPath, out ParameterStore application)
        {
            application = null;
            if (string.IsNullOrEmpty(applicationPath))
            {
                return false;
            }

            object myLock = _syncRoot;
            bool lockTaken = false;
            try
            {
                // The lock is held across the disk checks and any manifest upgrade, so two threads
                // cannot both load the same path; the second Add would throw on a duplicate key.
                Monitor.Enter(myLock, ref lockTaken);

                if (!_applications.TryGetValue(applicationPath, out application))
                {
                    string fileName = ProviderUtilities.SanitizeFileName(applicationPath);
                    string fullPath = PathUtilities.PathHelper.CombinePaths(WebDeployPath, fileName).Trim();
                    if (!DirectoryAccess.Exists(fullPath))
                    {
                        return false;
                    }

                    application = new ParameterStore(this, applicationPath);
                    // The upgrade runs before the store is cached; if it throws, nothing is added
                    // and the next lookup tries the upgrade again.
                    if (IsLegacyManifestPresent(fullPath))
                    {
                        UpgradeFromManifest(application, fullPath);
                    }

                    _applications.Add(applicationPath, application);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(myLock);
                }
            }

            // Reached both for a cache hit and for a store freshly loaded from disk.
            return true;
        }

        /// <summary>
        /// Unlike TryGetApplication, this always returns a store: a missing folder yields a new
        /// store initialized with defaults.
        /// </summary>
        public ParameterStore OpenApplication(string applicationPath)
        {
            return GetOrCreateApplication(applicationPath, true);
        }

        /// <summary>
        /// Requires the old folder to exist and the new one not to, then moves the folder. Empty
        /// names throw ArgumentNullException; the other failures throw DeploymentException.
        /// </summary>
        public void RenameApplication(string oldApplicationDefinition, string newApplicationDefinition)
        {
            if (string.IsNullOrEmpty(oldApplicationDefinition))
            {
                throw new ArgumentNullException("oldApplicationDefinition");
            }

            if (string.IsNullOrEmpty(newApplicationDefinition))
            {
                throw new ArgumentNullException("newApplicationDefinition");
            }

            string oldFileName = ProviderUtilities.SanitizeFileName(oldApplicationDefinition);
            string oldFullPath = PathUtilities.PathHelper.CombinePaths(WebDeployPath, oldFileName);
            if (!DirectoryAccess.Exists(oldFullPath))
            {
                throw new DeploymentException(StringResources.DeploymentStoreApplicationDefinitionDoesNotExist, oldApplicationDefinition);
            }

            string newFileName = ProviderUtilities.SanitizeFileName(newApplicationDefinition);
            string newFullPath = PathUtilities.PathHelper.CombinePaths(WebDeployPath, newFileName).Trim();
            if (DirectoryAccess.Exists(newFullPath))
            {
                throw new DeploymentException(StringResources.DeploymentStoreApplicationDefinitionAlreadyExist, newApplicationDefinition);
            }

            // The cached store is released and dropped before the move and stays dropped even if
            // the move fails; the new name is loaded from disk on its next lookup.
            RemoveCachedApplication(oldApplicationDefinition);

            try
            {
                Directory.Move(oldFullPath, newFullPath);
            }
            catch (Exception e)
            {
                throw new DeploymentException(e, StringResources.DeploymentStoreApplicationDefinitionFailedToRename,
                    oldApplicationDefinition, newApplicationDefinition);
            }
        }

        /// <summary>
        /// Removes the cache entry, then the store folder with all its contents; a missing folder
        /// is not an error. Any failure inside the try, including from ReleaseResources, is wrapped
        /// in DeploymentException.
        /// </summary>
        public void DeleteApplication(string applicationPath)
        {
            if (string.IsNullOrEmpty(applicationPath))
            {
                throw new ArgumentNullException("applicationPath");
            }

            try
            {
                string fileName = ProviderUtilities.SanitizeFileName(applicationPath);
                string fullPath = Paths2.PathHelper.CombineWindowsPath(WebDeployPath, fileName).Trim();

                RemoveCachedApplication(applicationPath);

                if (DirectoryAccess.Exists(fullPath))
                {
                    DirectoryAccess.Delete(fullPath, true);
                }
            }
            catch (Exception e)
            {
                throw new DeploymentException("Unable to delete the application definition", e);
            }
        }

        /// <summary>
        /// Releases and clears the shared cache under the lock, skipping null entries; because the
        /// cache is static this affects every instance.
        /// </summary>
        public void Dispose()
        {
            object myLock = _syncRoot;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(myLock, ref lockTaken);

                foreach (KeyValuePair<string, ParameterStore> entry in _applications)
                {
                    if (null != entry.Value)
                    {
                        entry.Value.ReleaseResources();
                    }
                }

                _applications.Clear();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(myLock);
                }
            }
        }

        /// <summary>
        /// Same lookup as TryGetApplication, but a missing definition throws instead of returning
        /// false.
        /// </summary>
        internal ParameterStore GetExistingApplication(string applicationPath)
        {
            ParameterStore application;
            if (TryGetApplication(applicationPath, out application))
            {
                return application;
            }

            throw new DeploymentException(StringResources.DeploymentStoreApplicationDefinitionDoesNotExist, applicationPath);
        }

        /// <summary>
        /// Parses a legacy manifest into one ProviderSettings per element directly under the root,
        /// in document order; elements nested deeper are not read.
        /// </summary>
        internal static List<ProviderSettings> ReadManifestRules(string manifestPath, ParameterStore application)
        {
            List<ProviderSettings> result = new List<ProviderSettings>();
            // With XmlResolver null the document does not resolve external entities or DTD
            // references; the reader settings come from XmlHelper.
            XmlDocument document = new XmlDocument() { XmlResolver = null };
            // Only XmlException is wrapped here; a missing or unreadable file surfaces as the IO
            // exception thrown by StreamReader.
            try
            {
                using (StreamReader stream = new StreamReader(manifestPath))
                {
                    using (XmlReader reader = XmlReader.Create(stream, XmlHelper.CreateSafeReaderSettings()))
                    {
                        document.Load(reader);
                    }
                }
            }
            catch (XmlException e)
            {
                throw new DeploymentException("Error trying to load manifest file", e);
            }

            XPathNavigator navigator = document.CreateNavigator();

            navigator.MoveToFirstChild();

            // The root must not carry the name of a registered provider, otherwise
            // InvalidManifestRootName is thrown; its children, not the root, describe the
            // providers.
            string rootName = navigator.Name;
            if (DeploymentProviderRegistry.ProviderFactories.ContainsProvider(rootName))
            {
                throw new DeploymentException(StringResources.InvalidManifestRootName, rootName);
            }

            // Walks the root's children as siblings; nodes for which IsContentNode is false are
            // passed over.
            bool hasNode = navigator.MoveToFirstChild();
            while (hasNode)
            {
                if (XmlHelper.IsContentNode(navigator))
                {
                    // A clone walks the attributes so that navigator stays on the element and
                    // MoveToNext still reaches the next sibling.
                    XPathNavigator attributeNavigator = navigator.Clone();
                    ProviderSettings settings = new ProviderSettings(attributeNavigator.Name);
                    bool hasAttribute = attributeNavigator.MoveToFirstAttribute();
                    while (hasAttribute)
                    {
                        if (attributeNavigator.Name == "path")
                        {
                            // Database provider paths go through UnprotectString; other paths have
                            // application tokens expanded against the store.
                            if (DeploymentProviderRegistry.IsDatabaseProvider(settings.ProviderKind.Name))
                            {
                                settings.Path = ProviderUtilities.UnprotectString(attributeNavigator.Value);
                            }
                            else
                            {
                                settings.Path = ProviderUtilities.ExpandAppToken(attributeNavigator.Value, application);
                            }
                        }
                        else
                        {
                            // Every other attribute becomes a provider setting of the same name.
                            settings.Components[attributeNavigator.Name].Value = attributeNavigator.Value;
                        }

                        hasAttribute = attributeNavigator.MoveToNextAttribute();
                    }

                    result.Add(settings);
                }

                hasNode = navigator.MoveToNext();
            }

            return result;
        }

        /// <summary>
        /// Like OpenApplication, but a missing folder yields an empty store without defaults.
        /// </summary>
        internal ParameterStore FindApplication(string applicationPath)
        {
            return GetOrCreateApplication(applicationPath, false);
        }

        /// <summary>
        /// Returns settings for a package rule that matches one of the parameter's ProviderPath
        /// entries, or null if none matches. The inner loop stops at the first matching rule, but
        /// later entries keep searching, so the last entry with a match decides the result.
        /// </summary>
        internal ProviderSettings FindMatchingRule(SyncParameter parameter, List<PathRule> rules, string applicationPath)
        {
            ProviderSettings result = null;
            foreach (SyncRule entry in parameter.Entries)
            {
                if (entry.Kind == Phase.ProviderPath && !string.IsNullOrEmpty(entry.Match))
                {
                    foreach (PathRule rule in rules)
                    {
                        SyncRule candidate = null;
                        if (entry.Match.StartsWith("|AppPath|", StringComparison.OrdinalIgnoreCase))
                        {
                            // Example: applicationPath "site/app/" is trimmed to "site/app" and
                            // replaces the |AppPath| prefix, so the rule is compared against the
                            // concrete application path.
                            string match = ProviderUtilities.ReplacePrefix(entry.Match, "|AppPath|", applicationPath.TrimEnd(new char[] { '/', '\\' }));
                            candidate = new SyncRule(entry.Kind, entry.Scope, match, entry.Tags);
                        }
                        else
                        {
                            candidate = entry;
                        }

                        // A rule matches either as a connection or as a host target; the result
                        // copies the rule's provider name, attributes and value as its path.
                        if (ProviderUtilities.IsMatchingConnection(candidate, rule.Name, rule.Value)
                            || ProviderUtilities.MatchesHostTarget(candidate, rule.Name, rule.Value))
                        {
                            result = new ProviderSettings(rule.Name, rule.Attributes);
                            result.Path = rule.Value;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces the store for applicationPath with one built from package parameters and rules.
        /// When rules is null or empty, everything after the recreate is skipped and an empty store
        /// is returned.
        /// </summary>
        internal ParameterStore BuildApplicationFromItems(AccessControlList parameters, List<PathRule> rules, string applicationPath, bool setDatabaseProvider)
        {
            // Case-insensitive map from rule path to rule argument, used to resolve parameter
            // values.
            Dictionary<string, string> arguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            ParameterStore application = RecreateApplication(applicationPath);
            if (rules != null && rules.Count > 0 && !string.IsNullOrEmpty(applicationPath))
            {
                bool hasAppPathParameter = false;
                string databaseProvider = string.Empty;

                // For duplicate paths the first rule's argument is kept; the database provider
                // becomes the last database rule in package order.
                foreach (PathRule rule in rules)
                {
                    if (!arguments.ContainsKey(rule.Path))
                    {
                        arguments.Add(rule.Path, rule.Argument);
                    }

                    if (DeploymentProviderRegistry.IsDatabaseProvider(rule.Name))
                    {
                        databaseProvider = rule.Name;
                    }
                }

                foreach (SyncParameter parameter in parameters)
                {
                    string matchedValue;
                    // matchedValue is filled from the rule arguments; when it stays empty the
                    // parameter's own value is used below.
                    parameter.ApplyMatchedValues(arguments, out matchedValue);
                    // Hidden parameters are not added to the store's parameter list but may still
                    // get an entry below.
                    if ((parameter.Tag & OptionFlags.Hidden) != OptionFlags.Hidden)
                    {
                        application.AddParameterInternal(parameter);
                    }

                    ProviderSettings settings = FindMatchingRule(parameter, rules, applicationPath);
                    // && binds tighter than ||, so an entry is written when the parameter is
                    // neither NoStore nor Hidden, or whenever a package rule matched it: Hidden
                    // with a match is stored, Hidden without one is not.
                    if ((parameter.Tag & OptionFlags.NoStore) != OptionFlags.NoStore && (parameter.Tag & OptionFlags.Hidden) != OptionFlags.Hidden
                        || settings != null)
                    {
                        ParameterEntry entry;
                        // A parameter tagged both IisApp and Url stores its value with the http
                        // scheme stripped and without provider settings.
                        if ((parameter.Tag & OptionFlags.IisApp) == OptionFlags.IisApp && (parameter.Tag & OptionFlags.Url) == OptionFlags.Url)
                        {
                            entry = new ParameterEntry(parameter.Name, ProviderUtilities.StripHttpScheme(parameter.Value));
                        }
                        else
                        {
                            // Without a matched value, the parameter's default value is used after
                            // its tokens are replaced from the store's parameters.
                            if (string.IsNullOrEmpty(matchedValue))
                            {
                                matchedValue = SyncParameter.ReplaceTokens(parameter.Value, application.Parameters);
                            }

                            entry = new ParameterEntry(parameter.Name, matchedValue, settings);
                        }

                        application.UpdateEntry(entry, string.Empty);
                    }
                }

                // The value passed is empty when no rule named a database provider.
                if (setDatabaseProvider)
                {
                    application.ParameterEntryList.SetDatabaseProvider(databaseProvider);
                }

                // If no stored parameter carries IisApp, the parameter built by
                // CreateDefaultDatabaseSet from applicationPath is added instead.
                foreach (SyncParameter parameter in application.ParameterEntryList)
                {
                    if ((parameter.Tag & OptionFlags.IisApp) == OptionFlags.IisApp)
                    {
                        hasAppPathParameter = true;
                        break;
                    }
                }

                if (!hasAppPathParameter)
                {
                    application.AddParameterInternal(ProviderUtilities.CreateDefaultDatabaseSet(applicationPath));
                }

                // One AllowEmpty rule object is shared by every parameter, so empty values pass
                // validation.
                ValidationRule validation = new ValidationRule(ProviderFlags.AllowEmpty, null);
                foreach (SyncParameter parameter in application.ParameterEntryList)
                {
                    parameter.Validation = validation;
                }

                application.Commit();
            }

            return application;
        }

        /// <summary>
        /// Null or empty input is returned as is; otherwise trailing / and \ are removed, so
        /// "site/app/" becomes "site/app".
        /// </summary>
        private static string TrimSeparators(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            return path.TrimEnd(new char[] { '/', '\\' });
        }

        /// <summary>
        /// Converts a manifest-based definition into stored parameter entries, commits them, then
        /// deletes manifest.xml and the localhost folder. Parameters with ProviderPath entries are
        /// linked to each matching manifest provider, and those without any get a plain value
        /// entry. Those whose entries match nothing get no entry.
        /// </summary>
        private void UpgradeFromManifest(ParameterStore application, string applicationDirectory)
        {
            ValidationRule validation = new ValidationRule(ProviderFlags.AllowEmpty, null);
            AccessControlList parameters = new AccessControlList();

            foreach (SyncParameter parameter in application.ParameterEntryList)
            {
                // Both the copy and the store's own parameter get the AllowEmpty rule.
                SyncParameter copy = new SyncParameter(parameter);
                copy.Validation = validation;
                parameter.Validation = validation;
                parameters.Add(copy);
            }

            string manifestPath = PathUtilities.PathHelper.CombinePaths(applicationDirectory, "manifest.xml");
            // Provider values are resolved for localhost before the manifest is matched against
            // them.
            parameters = application.ApplyProviderValues("localhost", parameters);
            List<ProviderSettings> manifestSettings = ReadManifestRules(manifestPath, application);

            foreach (SyncParameter parameter in parameters)
            {
                bool hasProviderPath = false;
                foreach (SyncRule entry in parameter.Entries)
                {
                    if (entry.Kind == Phase.ProviderPath && !string.IsNullOrEmpty(entry.Match))
                    {
                        hasProviderPath = true;
                        foreach (ProviderSettings settings in manifestSettings)
                        {
                            SyncRule candidate = null;
                            if (entry.Match.StartsWith("|AppPath|", StringComparison.OrdinalIgnoreCase))
                            {
                                string match = ProviderUtilities.ReplacePrefix(entry.Match, "|AppPath|", TrimSeparators(application.RelativePath));
                                candidate = new SyncRule(entry.Kind, entry.Scope, match, entry.Tags);
                            }
                            else
                            {
                                candidate = entry;
                            }

                            // Every matching manifest provider produces its own UpdateEntry call
                            // for the parameter, not only the first match.
                            if (ProviderUtilities.IsMatchingConnection(candidate, settings.ProviderKind.Name, settings.Path)
                                || ProviderUtilities.MatchesHostTarget(candidate, settings.ProviderKind.Name, settings.Path))
                            {
                                application.UpdateEntry(new ParameterEntry(parameter.Name, parameter.Value, settings), string.Empty);
                            }
                        }
                    }
                }

                // Only parameters with no ProviderPath entry at all reach this plain entry.
                if (!hasProviderPath)
                {
                    application.UpdateEntry(new ParameterEntry(parameter.Name, parameter.Value), string.Empty);
                }
            }

            // Commit runs before cleanup, so a cleanup failure still leaves the upgraded entries
            // saved.
            application.Commit();

            // Only IOException is turned into CleanupFailed; other exceptions propagate unchanged.
            try
            {
                FileOperations.DeleteFile(manifestPath);
                DirectoryAccess.Delete(PathUtilities.PathHelper.CombinePaths(applicationDirectory, "localhost"), true);
            }
            catch (IOException e)
            {
                throw new DeploymentErrorException(KeyCode.CleanupFailed, e, StringResources.ERROR_FAILED_TO_CLEANUP_UNUSED_ARTIFACTS_IN_STORE);
            }
        }

        /// <summary>
        /// Legacy means manifest.xml exists but lastValuesUsed.xml does not; when both files exist,
        /// no upgrade runs.
        /// </summary>
        private bool IsLegacyManifestPresent(string applicationDirectory)
        {
            if (!File.Exists(PathUtilities.PathHelper.CombinePaths(applicationDirectory, "lastValuesUsed.xml"))
                && File.Exists(PathUtilities.PathHelper.CombinePaths(applicationDirectory, "manifest.xml")))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps a parameter unless it has a database tag and shares no bit with options. With
        /// options Sql|SqlConnectionString, a parameter tagged MySql is dropped, while one tagged
        /// SqlConnectionString and an untagged one are kept; options 0 drops every database-tagged
        /// parameter.
        /// </summary>
        private bool IsParameterIncluded(SyncParameter parameter, OptionFlags options)
        {
            if ((parameter.Tag & DatabaseTagMask) != 0 && (parameter.Tag & options) == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a new list holding a SyncParameter constructed from each included parameter, in
        /// the original order.
        /// </summary>
        private AccessControlList FilterParameters(AccessControlList parameters, OptionFlags options)
        {
            AccessControlList result = new AccessControlList();
            foreach (SyncParameter parameter in parameters)
            {
                if (IsParameterIncluded(parameter, options))
                {
                    result.Add(new SyncParameter(parameter));
                }
            }

            return result;
        }

        /// <summary>
        /// Opens the package as a sync object, filters its parameters and turns each child provider
        /// into a PathRule in package order; the package is disposed before returning.
        /// </summary>
        private List<PathRule> ReadPackage(string pathToZipFile, string applicationPath, OptionFlags options, out AccessControlList parameters)
        {
            List<PathRule> rules = new List<PathRule>();
            string applicationRoot = string.Empty;
            using (SyncItem package = DeploymentProviderRegistry.GetObjectByKind(TimeoutLimit.Package, pathToZipFile))
            {
                parameters = FilterParameters(package.Parameters, options);
                foreach (SyncItem child in package.GetChildren())
                {
                    string providerName = child.Provider.ProviderName;
                    string path = child.Path;
                    // The rule is built with the root seen so far: an iisApp child's own rule gets
                    // the previous root (empty for the first one), and only later children get its
                    // path.
                    PathRule rule = new PathRule(child, applicationPath, applicationRoot);
                    if (string.Equals(providerName, "iisApp", StringComparison.OrdinalIgnoreCase))
                    {
                        applicationRoot = path;
                    }

                    rules.Add(rule);
                }
            }

            return rules;
        }

        /// <summary>
        /// Clears the item's parameters and adds clones of the store's parameters for computerName,
        /// skipping Internal ones; when names repeat, the first clone wins.
        /// </summary>
        private static void CopyParameters(SyncItem item, ParameterStore application, string computerName)
        {
            item.Parameters.Clear();
            foreach (SyncParameter parameter in application.GetParameters(computerName))
            {
                if (!item.Parameters.Contains(parameter.Name) && (parameter.Tag & OptionFlags.Internal) != OptionFlags.Internal)
                {
                    SyncParameter copy = application.CloneParameter(parameter);
                    item.Parameters.Add(copy);
                }
            }
        }

        /// <summary>
        /// The folder and cache entry are removed first, so FindApplication creates a fresh store
        /// without defaults; an empty path throws ArgumentNullException from DeleteApplication.
        /// </summary>
        private ParameterStore RecreateApplication(string applicationPath)
        {
            DeleteApplication(applicationPath);
            return FindApplication(applicationPath);
        }

        /// <summary>
        /// Checks the cache first, then disk. A missing folder still yields a new store,
        /// initialized with defaults only when initializeIfMissing is true, and the store is cached
        /// on every path that returns normally.
        /// </summary>
        private ParameterStore GetOrCreateApplication(string applicationPath, bool initializeIfMissing)
        {
            if (string.IsNullOrEmpty(applicationPath))
            {
                throw new ArgumentNullException("applicationPath");
            }

            ParameterStore application = null;

            object myLock = _syncRoot;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(myLock, ref lockTaken);
                if (!_applications.TryGetValue(applicationPath, out application))
                {
                    string fileName = ProviderUtilities.SanitizeFileName(applicationPath);
                    string fullPath = PathUtilities.PathHelper.CombinePaths(WebDeployPath, fileName).Trim();
                    if (DirectoryAccess.Exists(fullPath))
                    {
                        application = new ParameterStore(this, applicationPath);
                        // A store found on disk is upgraded from its legacy manifest before
                        // caching, as in TryGetApplication.
                        if (IsLegacyManifestPresent(fullPath))
                        {
                            UpgradeFromManifest(application, fullPath);
                        }
                    }
                    else
                    {
                        application = new ParameterStore(this, applicationPath);
                        if (initializeIfMissing)
                        {
                            // InitializeDefaults returns the store to use, and that result, not
                            // the original object, is cached.
                            application = application.InitializeDefaults();
                        }
                    }

                    _applications.Add(applicationPath, application);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(myLock);
                }
            }

            return application;
        }

        /// <summary>
        /// Removes and releases the cached store if there is one; a missing key is ignored.
        /// </summary>
        private void RemoveCachedApplication(string applicationPath)
        {
            object myLock = _syncRoot;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(myLock, ref lockTaken);

                ParameterStore application;
                if (_applications.TryGetValue(applicationPath, out application))
                {
                    _applications.Remove(applicationPath);
                    application.ReleaseResources();
                    application = null;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(myLock);
                }
            }
        }
    }
}
