/*
 * Central static registry for deployment providers and for the settings read from a file beside
 * the executable. Type initialization runs Initialize through the _configFilePath initializer,
 * which sets the default modes and creates the provider factory collection. When "<executable
 * path>.configSettings" exists, it also keeps a cloned navigator for each recognized section, and
 * the Create* methods later build fresh collections from those navigators plus the file path.
 * Client helpers forward to a remote agent when the options name an agent service URL, and
 * otherwise resolve providers locally through ProviderFactories. ActiveHost lazily creates a
 * hosting environment that matches ExecutionMode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using App.Extensions.Links;
using ConnectionStrings2;
using Deployment.Options;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Settings;
using Deployment2;
using DeploymentProviders;
using Installation;
using Keys;
using Limits;
using Modes;
using Paths2;
using Providers4;
using SetCollections;
using Visibility;
using WebDeployment;
using XmlUtilities;

namespace ip
{
    public static class DeploymentProviderRegistry
    {
        #region [private members]

        /// <summary>
        /// Null until the first call to IsDatabaseProvider builds it.
        /// </summary>
        static private SetCollection<string> _knownDatabaseProviders;

        /// <summary>
        /// Null until the first call to IsIisOperation builds it.
        /// </summary>
        static private SetCollection<string> _knownIisOperations;

        /// <summary>
        /// Cloned from the "rules" section by Initialize; stays null when the file or the section
        /// is absent, and is handed as is to the collection built by CreateRulesCollection.
        /// </summary>
        static private XPathNavigator _rules;

        /// <summary>
        /// Cloned from the "linkExtensions" section; null when absent.
        /// </summary>
        static private XPathNavigator _linkExtensions;

        /// <summary>
        /// Cloned from the "skipDirectives" section; null when absent.
        /// </summary>
        static private XPathNavigator _skipDirectives;

        /// <summary>
        /// Cloned from the "methods" section; null when absent.
        /// </summary>
        static private XPathNavigator _methods;

        /// <summary>
        /// Cloned from the "appSettings" section; null when absent.
        /// </summary>
        static private XPathNavigator _appSettings;

        /// <summary>
        /// Created by Initialize whether or not the file exists; it is filled only from
        /// "providerFactories" sections, once for each such section found.
        /// </summary>
        static private jb.ProviderFactoryCollection _providerFactories;

        /// <summary>
        /// Initialize assigns this field directly, which bypasses the OperationMode setter and so
        /// leaves the trace forwarder kind unchanged at startup.
        /// </summary>
        static private Visibility2 _operationMode;

        static private RunMode _executionMode;

        /// <summary>
        /// Cached host returned by ActiveHost; it is replaced when its kind no longer fits
        /// ExecutionMode.
        /// </summary>
        static private vi.IHostingEnvironment _hostingEnvironment;

        static internal jb.ProviderFactoryCollection ProviderFactories
        {
            get { return _providerFactories; }
        }

        #endregion

        #region [public members]
        /// <summary>
        /// Each access returns a new enumerator; this one leaves private providers out, while
        /// ProviderNames passes true and includes them.
        /// </summary>
        public static IEnumerable<yb.ProviderBase> Providers 
        {
            get
            {
                return new DeploymentProviderOptionsEnumerator(/*includePrivateProviders*/false);
            }
        }

        public static IEnumerable<yb.ProviderBase> ProviderNames
        {
            get
            {
                return new DeploymentProviderOptionsEnumerator(/*includePrivateProviders*/true);
            }
        }

        static public Visibility2 OperationMode
        {
            get { return _operationMode; }

            set
            {
                // Picks the trace forwarder kind before storing the mode; any other value stores
                // the mode without touching the forwarder.
                switch (value)
                {
                    case Visibility2.InProc:
                        DeploymentTracing.TraceForwarder.SetKindNone();
                        break;
                    case Visibility2.Antares:
                        DeploymentTracing.TraceForwarder.SetKindOne();
                        break;
                    case Visibility2.DmAppPool:
                        DeploymentTracing.TraceForwarder.SetKindTwo();
                        break;
                }
                _operationMode = value;
            }
        }

        static public RunMode ExecutionMode
        {
            get { return _executionMode; }
            set { _executionMode = value; }
        }

        static public vi.IHostingEnvironment ActiveHost
        {
            get
            {
                if (_hostingEnvironment != null) {
                    // Drops a cached host whose kind no longer fits the mode. Default and InProc
                    // need an adi.HostingEnvironment, Remote needs any other kind, and any other
                    // mode keeps what is cached. For example, after ExecutionMode moves from
                    // Default to Remote, the local host is discarded and the code below builds a
                    // remote one.
                    if (((ExecutionMode == RunMode.Default) && !(_hostingEnvironment is adi.HostingEnvironment)) ||
                        ((ExecutionMode == RunMode.InProc) && !(_hostingEnvironment is adi.HostingEnvironment)) ||
                        ((ExecutionMode == RunMode.Remote) && (_hostingEnvironment is adi.HostingEnvironment)))
                    {
                        _hostingEnvironment = null;
                    }
                }

                // Create _hostingEnvironment if not already created.
                if (_hostingEnvironment == null)
                {
                    // Double-checked creation: the second null test inside the lock stops two
                    // threads from both creating a host.
                    lock (_syncObject)
                    {
                        if (_hostingEnvironment == null)
                        {
                            // Every mode other than Default and InProc gets its host from
                            // fx.HostingEnvironmentFactory.CreateRemote.
                            if ((ExecutionMode == RunMode.Default) || (ExecutionMode == RunMode.InProc))
                            {
                                _hostingEnvironment = new adi.HostingEnvironment();
                            }
                            else
                            {
                                _hostingEnvironment = fx.HostingEnvironmentFactory.CreateRemote();
                            }
                        }
                    }
                }

                return _hostingEnvironment;
            }
        }
        #endregion

        #region static convenience members for client

        /// <summary>
        /// Get the SDK and engine versions, from the remote agent when one is set
        /// </summary>
        /// <param name="baseOptions"></param>
        /// <param name="sdkVer">output; the sdk version</param>
        /// <param name="engineVer">output; the engine version</param>
        public static void GetProviderVersions(DeploymentOptions baseOptions, out Version sdkVer, out Version engineVer)
        {
            if (baseOptions == null)
                throw new ArgumentNullException("baseOptions");

            // With an agent service URL, the versions come from the remote agent through a nested
            // provider built with no provider info; that provider is disposed even when GetVersion
            // throws.
            if (baseOptions.ProviderSettings.AgentServiceUrl != null)
            {
                DeploymentContext srcContext = new DeploymentContext(baseOptions, null);

                ja.NestedProviderInfo agentService = new ja.NestedProviderInfo(null, srcContext);
                try
                {
                    agentService.GetVersion(out sdkVer, out engineVer);
                }
                finally
                {
                    ((IDisposable)agentService).Dispose();
                }
                return;
            }
            // Locally, the SDK version is InstallPaths.ProductVersion and the engine version is
            // InstallPaths.MinimumVersion.
            sdkVer = InstallPaths.ProductVersion;
            engineVer = InstallPaths.MinimumVersion;
        }

        /// <summary>
        /// Check if a provider can be applied
        /// </summary>
        /// <param name="baseOptions"></param>
        /// <param name="providerName"></param>
        /// <returns></returns>
        public static bool HasProvider(DeploymentOptions baseOptions, string providerName)
        {
            return HasProviderNamed(baseOptions, providerName, null);
        }

        /// <summary>
        /// Check if a provider can be applied
        /// </summary>
        /// <param name="baseOptions"></param>
        /// <param name="providerName"></param>
        /// <param name="nextPropertyName"></param>
        /// <returns></returns>
        public static bool HasProviderNamed(DeploymentOptions baseOptions, string providerName, string nextPropertyName)
        {
            // Argument Validation
            if (baseOptions == null)
            {
                throw new DeploymentErrorException(KeyCode.ArgumentNull, an.StringFormatter.Format(StringResources.ArgumentCannotBeNull, new object[] { "baseOptions" }));
            }

            // Null and empty names get different error codes, ArgumentNull and ArgumentEmpty.
            // After the null check, IsNullOrEmpty catches only the empty string.
            if (providerName == null)
            {
                throw new DeploymentErrorException(KeyCode.ArgumentNull, an.StringFormatter.Format(StringResources.ArgumentCannotBeNull, new object[] { "providerName" }));
            }

            if (string.IsNullOrEmpty(providerName))
            {
                throw new DeploymentErrorException(KeyCode.ArgumentEmpty, an.StringFormatter.Format(StringResources.ArgumentCannotBeEmptyString, new object[] { "providerName" }));
            }

            // With an agent, the question, including nextPropertyName, goes to the remote side,
            // and the nested provider is disposed in finally after the answer is read.
            if (baseOptions.ProviderSettings.AgentServiceUrl != null)
            {
                DeploymentContext srcContext = new DeploymentContext(baseOptions, null);

                ja.NestedProviderInfo agentService = new ja.NestedProviderInfo(null, srcContext);
                try
                {
                    return agentService.CanProviderApply(providerName, nextPropertyName);
                }
                finally
                {
                    ((IDisposable)agentService).Dispose();
                }
            }

            // Locally, only the provider name is looked up in ProviderFactories; nextPropertyName
            // plays no part here.
            yb.ProviderBase provider = null;
            if (ProviderFactories.TryGetProvider(providerName, out provider))
            {
                return true;
            }

            return false;
        }

        #region Create provider object

        public static fy.SyncItem GetObjectByKind(TimeoutLimit kind, string path)
        {
            // The enum member's name serves as the provider name, with fresh default options; for
            // example, TimeoutLimit.Package becomes "Package".
            return GetObjectFromProvider(kind.ToString(), path, new DeploymentOptions());
        }

        public static fy.SyncItem GetObjectByKindWithOptions(TimeoutLimit kind, string path, DeploymentOptions baseOptions)
        {
            return GetObjectFromProvider(kind.ToString(), path, baseOptions);
        }

        public static fy.SyncItem GetObjectByProvider(string provider, string path)
        {
            DeploymentOptions baseOptions = new DeploymentOptions();
            return GetObjectFromProvider(provider, path, baseOptions);
        }

        public static fy.SyncItem GetObjectFromProvider(string provider, string path, DeploymentOptions baseOptions)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");
            if (path == null)
                throw new ArgumentNullException("path");

            // Wraps the name and path in new ProviderSettings, then goes through the same checks
            // and wrapping as GetObjectFromProviderOptions.
            ProviderSettings providerOptions = new ProviderSettings(provider);
            providerOptions.Path = path;
            return GetObjectFromProviderOptions(providerOptions, baseOptions);
        }

        /// <summary>
        /// Creates and returns a new object based on <paramref name="providerOptions"/>.
        /// </summary>
        /// <param name="providerOptions">The provider settings to create the object with.</param>
        /// <param name="baseOptions">Deployment base options.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="providerOptions"/> or <paramref name="baseOptions"/> is <see langword="null"/>.</exception>
        static public fy.SyncItem GetObjectFromProviderOptions(ProviderSettings providerOptions, DeploymentOptions baseOptions)
        {
            if (providerOptions == null)
                throw new ArgumentNullException("providerOptions");
            if (baseOptions == null)
                throw new ArgumentNullException("baseOptions");

            // Passes no parent, so the expansion context is built from baseOptions and a null
            // parent.
            return GetObject(new ProviderInfo(providerOptions), baseOptions, null);
        }

        static public fy.SyncItem GetObjectFromSettings(ProviderSettings providerOptions, DeploymentContext context)
        {
            if (providerOptions == null)
                throw new ArgumentNullException("providerOptions");

            ProviderInfo info = new ProviderInfo(providerOptions);
            // Unlike GetObject, this creates the provider directly with the caller's context. It
            // does no agent routing, no wrapping in an XmlConfigProvider and no conversion of a
            // failed creation into an exception.
            return fy.SyncItem.FromProvider(info.Application.CreateProvider(info, context));
        }

        static internal fy.SyncItem GetObjectWithSource(ProviderSettings providerOptions, DeploymentOptions baseOptions, fy.SyncItem parent)
        {
            return GetObjectWithSourcePath(providerOptions, baseOptions, parent, null);
        }

        static internal fy.SyncItem GetObjectWithSourcePath(ProviderSettings providerOptions, DeploymentOptions baseOptions, fy.SyncItem parent, string path)
        {
            return GetObject(new ProviderInfo(providerOptions), baseOptions, parent, path);
        }


        static internal fy.SyncItem GetObject(ProviderInfo providerInfo, DeploymentOptions baseOptions, fy.SyncItem parent)
        {
            return GetObject(providerInfo, baseOptions, parent, null);
        }

        /// <summary>
        /// Builds either a nested provider for a remote agent or a local provider, logs its
        /// connection strings and wraps it in a SyncItem. A failed creation throws only when the
        /// context has no package.
        /// </summary>
        static private fy.SyncItem GetObject(ProviderInfo providerInfo, DeploymentOptions baseOptions, fy.SyncItem parent, string path)
        {
            acp.ProviderBase providerObject;
            kl.ExpansionContext providerContext = new kl.ExpansionContext(baseOptions, parent);

            // Routing depends on the destination agent service URL held in the expansion context,
            // not on baseOptions directly.
            if (providerContext.Destination.AgentServiceUrl != null)
            {
                providerObject = new ja.NestedProviderInfo(providerInfo, providerContext, path);
            }
            else
            {
                string providerName = providerInfo.Application.Name;
                // Except for these four providers, which are created directly, a local provider is
                // wrapped in an XmlConfigProvider named "DorvoDex.<name>" that holds the real
                // provider as its single entry, "Child1".
                if (!providerName.Equals(TimeoutLimit.Manifest.ToString(), StringComparison.OrdinalIgnoreCase) &&
                    !providerName.Equals(TimeoutLimit.ArchiveDir.ToString(), StringComparison.OrdinalIgnoreCase) &&
                    !providerName.Equals(TimeoutLimit.Package.ToString(), StringComparison.OrdinalIgnoreCase) &&
                    !providerName.Equals(TimeoutLimit.Auto.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    List<ProviderEntry> entries = new List<ProviderEntry>();
                    entries.Add(new ProviderEntry(providerInfo.Native, "Child1"));
                    providerObject = new ks.XmlConfigProvider(providerInfo, providerContext, "DorvoDex." + providerName, entries);
                }
                else
                {
                    // Manifest, ArchiveDir, Package and Auto, matched without regard to case, are
                    // created straight from their factory with the expansion context.
                    providerObject = providerInfo.Application.CreateProvider(providerInfo, providerContext);
                }
            }

            // The providers of a manifest go to the trace, database paths hidden.
            Deployment.Logging.ConnectionStringLogger.LogConnectionStrings(providerObject.ProviderName, providerObject);
            fy.SyncItem aObj = fy.SyncItem.Create(providerObject, true);

            // When the context has a package, a failed item is returned to the caller as is.
            // Otherwise the using block disposes the item before one of three exceptions is
            // thrown.
            if (!providerContext.HasPackage && !aObj.Succeeded)
            {
                using (aObj)
                {
                    DeploymentErrorException error = aObj.Error as DeploymentErrorException;
                    string sourceDescription = DescribeSource(providerInfo.Native);
                    // A DeployException keeps its code, detail and message, and another
                    // DeploymentErrorException keeps its code and message. In both cases the new
                    // inner exception names the provider and the source and carries the original
                    // inner exception. Any other error becomes CannotCreateObject.
                    if (error != null)
                    {
                        Microsoft.Web.Deployment.DeploymentException inner = new Microsoft.Web.Deployment.DeploymentException(error.InnerException, StringResources.CannotCreateObject, providerInfo.Application.Name, sourceDescription);
                        zg.DeployException deployError = error as zg.DeployException;
                        if (deployError != null)
                        {
                            throw new zg.DeployException(inner, error.ErrorCode, deployError.Detail, deployError.Message);
                        }
                        throw new DeploymentErrorException(error.ErrorCode, inner, error.Message);
                    }
                    throw new DeploymentErrorException(KeyCode.CannotCreateObject, aObj.Error, StringResources.CannotCreateObject, new object[] { providerInfo.Application.Name, sourceDescription });
                }
            }

            return aObj;
        }

        /// <summary>
        /// Describes the source for the creation error in GetObject. A database provider whose path
        /// is not fully qualified has that path passed through
        /// ConnectionStringHelper.StripPassword, and a manifest, matched without regard to case,
        /// gets fixed text instead of its XML. Any other path is returned as is, and null settings
        /// give an empty string. For example, kind "dbMySql" with a path that is not fully
        /// qualified is stripped, while the same kind with a fully qualified path is shown
        /// unchanged.
        /// </summary>
        static internal string DescribeSource(ProviderSettings providerOptions)
        {
            string ret;
            if (providerOptions == null)
            {
                ret = string.Empty;
            }
            else if (IsDatabaseProvider(providerOptions.ProviderKind.Name) && !PathHelper.IsFullyQualified(providerOptions.Path))
            {
                ret = ConnectionStringHelper.StripPassword(providerOptions.Path);
            }
            else if (string.Equals(providerOptions.ProviderKind.Name, "manifest", StringComparison.OrdinalIgnoreCase))
            {
                ret = "manifest xml hidden";
            }
            else
            {
                ret = providerOptions.Path;
            }
            return ret;
        }
        #endregion
        #endregion

        #region [private methods]

        /// <summary>
        /// Runs once during type initialization, and its return value becomes _configFilePath. The
        /// mode defaults are set first so that they hold even when no file is read: a non-empty
        /// DorvoDexAntaresMode environment variable selects Antares, and otherwise InProc is used.
        /// </summary>
        static string Initialize()
        {
            if (!string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("DorvoDexAntaresMode")))
            {
                _operationMode = Visibility2.Antares;
            }
            else
            {
                _operationMode = Visibility2.InProc;
            }
            _executionMode = RunMode.Default;
            _providerFactories = new jb.ProviderFactoryCollection();
            string dataPath = InstallPaths.ExecutablePath;
            // The settings file sits beside the executable with ".configSettings" appended. An
            // empty executable path gives an empty file path, which is returned without any
            // reading.
            string optionsFile = (string.IsNullOrEmpty(dataPath)) ? string.Empty : dataPath + ".configSettings";
            if ((string.IsNullOrEmpty(optionsFile)) || (!d.FileOperations.FileExists(optionsFile)))
            {
                return optionsFile;
            }
            XPathDocument optDoc = null;
            try
            {
                using (StreamReader streamReader = new StreamReader(optionsFile))
                using (XmlReader reader = XmlReader.Create(streamReader, XmlHelper.CreateSafeReaderSettings()))
                {
                    optDoc = new XPathDocument(reader);
                }
            }
            catch (Exception e)
            {
                // Any read or parse failure is rethrown as a DeploymentException that names the
                // file; because this runs in a static initializer, it surfaces as a type
                // initialization failure.
                throw new Microsoft.Web.Deployment.DeploymentException(e, StringResources.CannotLoadXmlFile, optionsFile);
            }
            XPathNavigator nav = optDoc.CreateNavigator();
            nav.MoveToFirstChild();
            // The root element must be "configuration"; any other root throws a
            // ConfigFormatException.
            if( nav.LocalName != "configuration" )
            {
                throw new en.ConfigFormatException( nav, optionsFile, StringResources.ExpectingElement, "configuration" );
            }
            // Each recognized section is cloned so that the stored navigator keeps its position
            // while nav moves on. A repeated section overwrites the earlier clone, except
            // providerFactories, which is fed to the factory collection each time it appears.
            for( bool hasNext = nav.MoveToFirstChild(); hasNext; hasNext = nav.MoveToNext() )
            {
                if (nav.LocalName == "rules")
                {
                    _rules = nav.Clone();
                }
                else if (nav.LocalName == "providerFactories")
                {
                    _providerFactories.Initialize(nav.Clone(), optionsFile);
                }
                else if (nav.LocalName == "methods")
                {
                    _methods = nav.Clone();
                }
                else if (nav.LocalName == "linkExtensions")
                {
                    _linkExtensions = nav.Clone();
                }
                else if (nav.LocalName == "skipDirectives")
                {
                    _skipDirectives = nav.Clone();
                }
                else if (nav.LocalName == "appSettings")
                {
                    _appSettings = nav.Clone();
                }
                else if (XmlHelper.IsContentNode(nav))
                {
                    throw new en.ConfigFormatException(nav, optionsFile, StringResources.UnexpectedElement, nav.LocalName);
                }
            }
            return optionsFile;
        }

        #endregion

        #region [internal members]

        /// <summary>
        /// Each call builds a new MethodCollection from the "methods" section.
        /// </summary>
        public static IEnumerable<fn.ExtensionMethodBase> GetSettingsFragments()
        {
            return CreateMethodsCollection();
        }

        /// <summary>
        /// Like the other Create* methods, this builds a new collection on each call from the
        /// stored navigator and the settings file path; the navigator is null when the section was
        /// absent.
        /// </summary>
        static internal adb.MethodCollection CreateMethodsCollection()
        {
            return new adb.MethodCollection(_methods, ConfigFilePath);
        }

        static internal ou.ProviderCollection GetCommitItems()
        {
            ou.ProviderCollection rc = new ou.ProviderCollection();
            // The foreach casts every rule to HandlerProvider, so an element of another type
            // throws InvalidCastException; disabled handlers are left out of the result.
            foreach (HandlerProvider handler in CreateRulesCollection())
            {
                if (!handler.IsEnabled) continue;
                rc.Add(handler);
            }
            return rc;
        }

        static internal ou.ProviderCollection CreateRulesCollection()
        {
            return new ou.ProviderCollection(_rules, ConfigFilePath);
        }

        static internal LinkExtensionCollection CreateLinkExtensions()
        {
            return new LinkExtensionCollection(_linkExtensions, ConfigFilePath);
        }

        static internal SkipDirectives2.SkipDirectiveCollection CreateSkipDirectives()
        {
            return new SkipDirectives2.SkipDirectiveCollection(_skipDirectives, ConfigFilePath);
        }

        static internal bool IsDatabaseProvider(string name)
        {
            // Lazy creation without a lock: CompareExchange stores the new set only if the field
            // is still null. Concurrent first callers therefore all read the same set, and any
            // extra sets are dropped. Matching ignores case, so "DBSQLITE" is found.
            if (_knownDatabaseProviders == null)
            {
                Interlocked.CompareExchange(
                    ref _knownDatabaseProviders, 
                    new SetCollection<string>(StringComparer.OrdinalIgnoreCase) 
                    {
                        "dbFullSql",
                        "dbSqlite",
                        "dbMySql",
                        "dbDacFx"
                    }, 
                    null);
            }
            return _knownDatabaseProviders.Contains(name);
        }

        static internal bool IsIisOperation(string name)
        {
            // Same lazy creation without a lock as IsDatabaseProvider, here for the seven
            // operation names, also matched without regard to case.
            if (_knownIisOperations == null)
            {
                Interlocked.CompareExchange(
                    ref _knownIisOperations,
                    new SetCollection<string>(StringComparer.OrdinalIgnoreCase)
                    {
                        "appHostConfig",
                        "appHostAuthOverride",
                        "contentPath",
                        "setAcl",
                        "iisApp",
                        "createApp",
                        "recycleApp"
                    },
                    null);
            }
            return _knownIisOperations.Contains(name);
        }

        static private string ConfigFilePath
        {
            get { return _configFilePath; }
        }

        static public bool SkipConfigSettings
        {
            get { return _skipConfigSettings; }
            set { _skipConfigSettings = value; }
        }
        #endregion

        static private bool _skipConfigSettings = false;

        /// <summary>
        /// Static initializers run in text order, so Initialize runs after _skipConfigSettings is
        /// set and before _syncObject exists. Initialize must not use _syncObject, and the fields
        /// it assigns have no later initializers that would overwrite them.
        /// </summary>
        static private string _configFilePath = Initialize();

        /// <summary>
        /// Guards creation of the hosting environment in ActiveHost.
        /// </summary>
        static private object _syncObject = new object();
    }
}
