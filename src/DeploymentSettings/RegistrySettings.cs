/*
 * Holds the deployment engine's tunable settings as typed registry values with defaults, read from
 * two LocalMachine keys: a main settings key and a policy key. The constructor builds every value
 * object and groups them into Values for the main key and PolicyRegValues for the policy key. It
 * then loads both groups once and registers the matching read method as each key watcher's change
 * callback. Each read method calls LoadedCallback when one is set. The read-only properties return
 * whatever the last load left in each value object, so their results can change between calls.
 */
using System;
using Microsoft.Win32;
using RegistryWatch;

namespace DeploymentSettings {
    internal class RegistrySettings : System.IDisposable {
        #region Fields
        /// <summary>
        /// The group ReadRegistryValues reloads from the main settings key; a value object that is
        /// not in this array is never loaded from that key and keeps the default it was built with.
        /// </summary>
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValue[] Values;
        /// <summary>
        /// The group read from the policy key instead; EnableTelemetry is its single entry.
        /// </summary>
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValue[] PolicyRegValues;
        /// <summary>
        /// Each value object is created once in the constructor and afterwards updated in place by
        /// Load, so the properties see reloads without any field being reassigned.
        /// </summary>
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool OverrideRegValue_Delocalize;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_InstallPath;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_InstallPath_x64;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_InstallPath_x86;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_MySqlDumpPath;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_SqliteDumpPath;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool OverrideRegValue_SendAllErrorsToClient;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool OverrideRegValue_IgnoreAdminOrLocal;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool OverrideRegValue_AppStoreEnabled;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueVersion OverrideRegValue_Version;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueVersion OverrideRegValue_MinimumSupportedVersion;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt OverrideRegValue_EnabledTraceSources;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt OverrideRegValue_EnabledTraceLevel;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueVersion OverrideRegValue_SMOMinVersion;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueVersion OverrideRegValue_CeScripterMinVersion;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueVersion OverrideRegValue_SMOVersionToUse;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt OverrideRegValue_DBConnectionTimeout;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt OverrideRegValue_DBCommandTimeout;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool OverrideRegValue_AlwaysSortDirectories;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool OverrideRegValue_SerializeFRNs;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt OverrideRegValue_StreamIdleTimeMilliseconds;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt OverrideRegValue_SerializationBufferSize;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt OverrideRegValue_SerializationBufferMaxReadSize;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt OverrideRegValue_MaxDeflatedObjectSizeInBytes;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt OverrideRegValue_TraceEventBufferSize;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool OverrideRegValue_WMSVCTracing;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt OverrideRegValue_MaxSiteConnections;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool OverrideRegValue_UseDbForEvents;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool OverrideRegValue_EnableFileSizeAllocation;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool OverrideRegValue_DisableRawRequestStream;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_ProcessIdTempPath;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_DacFxPath;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_DacFxDependenciesPath;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt OverrideRegValue_MaxDacFxMemoryLimitInMB;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt OverrideRegValue_MaxDacFxCpuPercentLimit;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt OverrideRegValue_MaxParameterizedSourceFileBytes;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt OverrideRegValue_MaxParameterReplaceDataMemoryBytes;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt OverrideRegValue_MaxParameterTempFileSizeBytes;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_tracingDBConnectionString;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_SourceControlHandler;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_SourceControlDefaultCommand;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_SourceControlWhatIfCommand;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool OverrideRegValue_SourceControlWhatIfDestinationCommand;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_AppWarmUpBetaVer;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_DynIPResBetaVer;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt OverrideRegValue_ZipMaxDeflatedSizeInBytes;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt OverrideRegValue_HeaderMaxDeflatedSizeInBytes;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool OverrideRegValue_AlwaysUseProxySettings;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt OverrideRegValue_RenameLockedFiles;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString OverrideRegValue_LockedFileExtensions;
        Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt OverrideRegValue_EnableTelemetry;
        /// <summary>
        /// Invoked after every load of either group; it is still null while the constructor runs,
        /// so the initial loads notify no one.
        /// </summary>
        Delegates.Actions.ChangeHandler loadedCallback;
        /// <summary>
        /// Watches the main settings key and calls ReadRegistryValues on change; Dispose clears
        /// this field.
        /// </summary>
        RegistryKeyWatcher registryWatcher;
        /// <summary>
        /// Watches the policy key and calls ReadPolicyRegistryValues on change.
        /// </summary>
        RegistryKeyWatcher policyRegistryWatcher;
        #endregion

        /// <summary>
        /// Read by ReadRegistryValues, while the constructor hands the same path to the watcher as
        /// a separate literal. A change here has to be copied there so that the watch and the read
        /// stay on one key.
        /// </summary>
        const string DorvoDex3RegKeyPath = @"Software\Microsoft\IIS Extensions\DorvoDex\3";
        /// <summary>
        /// Read by ReadPolicyRegistryValues; the constructor repeats this path as a literal for the
        /// policy watcher.
        /// </summary>
        const string DorvoDex3PolicyRegKeyPath = @"Software\Policies\Microsoft\DorvoDex\3";

        /// <summary>
        /// Set once, when the type initializes, from the process temp directory, and used as the
        /// ProcessIdTempPath default. It is internal and writable, so an assignment made before
        /// construction changes that default.
        /// </summary>
        internal static string TempPath = System.IO.Path.GetTempPath();
        /// <summary>
        /// Order matters: every value object must exist before the two arrays are built, and the
        /// arrays before the first reads; the watchers exist from the start but get callbacks only
        /// after the initial loads.
        /// </summary>
        public RegistrySettings() {
            // Both watchers target HKLM, the same hive the two read methods open.
            registryWatcher = new RegistryKeyWatcher(Microsoft.Win32.RegistryHive.LocalMachine, @"Software\Microsoft\IIS Extensions\DorvoDex\3");
            policyRegistryWatcher = new RegistryKeyWatcher(Microsoft.Win32.RegistryHive.LocalMachine, @"Software\Policies\Microsoft\DorvoDex\3");

            OverrideRegValue_Delocalize = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool(
                "delocalize", false);

            // The install path and its x64 and x86 variants are three separate registry values,
            // each defaulting to the empty string.
            OverrideRegValue_InstallPath = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "InstallPath", string.Empty);
            OverrideRegValue_InstallPath_x64 = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "InstallPath_x64", string.Empty);
            OverrideRegValue_InstallPath_x86 = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "InstallPath_x86", string.Empty);
            OverrideRegValue_MySqlDumpPath = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "MySqlDumpPath", string.Empty);
            OverrideRegValue_SqliteDumpPath = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "SqliteDumpPath", string.Empty);
            // Boolean values default to false here unless stated otherwise in the argument.
            OverrideRegValue_SendAllErrorsToClient = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool(
                "SendAllErrorsToClient", false);
            OverrideRegValue_IgnoreAdminOrLocal = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool(
                "IgnoreAdminOrLocal", false);
            // AppStoreEnabled defaults to true, one of the few boolean settings that are on when
            // the registry is silent.
            OverrideRegValue_AppStoreEnabled = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool(
                "AppStoreEnabled", true);

            // Version values default to null, so Version, MinimumSupportedVersion and the other
            // Version properties return null until the registry supplies one.
            OverrideRegValue_Version = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueVersion(
                "Version", null);
            OverrideRegValue_MinimumSupportedVersion = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueVersion(
                "MinimumSupportedVersion", null);
            // EnabledTraceSources defaults to -1 and EnabledTraceLevel, below, to 1.
            OverrideRegValue_EnabledTraceSources = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt(
                "EnabledTraceSources", -1);
            OverrideRegValue_EnabledTraceLevel = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt(
                "EnabledTraceLevel", 1);
            OverrideRegValue_SMOMinVersion = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueVersion(
                "SMOMinVersion", null);
            OverrideRegValue_CeScripterMinVersion = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueVersion(
                "CeScripterMinVersion", null);
            OverrideRegValue_SMOVersionToUse = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueVersion(
                "SMOVersionToUse", null);
            // Defaults of 15 for the connection timeout and 30 for the command timeout; the unit
            // is not fixed here.
            OverrideRegValue_DBConnectionTimeout = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt(
                "DBConnectionTimeout", 15);
            OverrideRegValue_DBCommandTimeout = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt(
                "DBCommandTimeout", 30);
            OverrideRegValue_AlwaysSortDirectories = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool(
                "AlwaysSortDirectories", false);
            // SerializeFRNs defaults to true.
            OverrideRegValue_SerializeFRNs = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool(
                "SerializeFRNs", true);
            // Defaults to 30000; the name gives the unit as milliseconds.
            OverrideRegValue_StreamIdleTimeMilliseconds = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt(
                "StreamIdleTimeMilliseconds", 30000);
            // 64 * 1024 gives a default of 65536.
            OverrideRegValue_SerializationBufferSize = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt(
                "SerializationBufferSize", 64 * 1024);
            // 512 * 1024u gives 524288; the u suffix makes the product a uint, matching
            // RegValueUInt.
            OverrideRegValue_SerializationBufferMaxReadSize = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt(
                "SerializationBufferMaxReadSize", 512 * 1024u);
            // 1024 * 1024u gives a default of 1048576.
            OverrideRegValue_MaxDeflatedObjectSizeInBytes = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt(
                "MaxDeflatedObjectSizeInBytes", 1024 * 1024u);
            OverrideRegValue_TraceEventBufferSize = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt(
                "TraceEventBufferSize", 64 * 1024);
            OverrideRegValue_WMSVCTracing = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool(
                "WMSVCTracing", false);
            // At most 5 by default, unless the registry overrides it.
            OverrideRegValue_MaxSiteConnections = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt(
                "MaxSiteConnections", 5);
            OverrideRegValue_UseDbForEvents = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool(
                "UseDbForEvents", false);
            OverrideRegValue_EnableFileSizeAllocation = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool(
                "EnableFileSizeAllocation", false);
            OverrideRegValue_DisableRawRequestStream = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool(
                "DisableRawRequestStream", false);
            // The default comes from the static TempPath, which is captured once per process
            // rather than on each construction.
            OverrideRegValue_ProcessIdTempPath = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "ProcessIdTempPath", RegistrySettings.TempPath);
            OverrideRegValue_DacFxPath = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "DacFxPath", string.Empty);
            OverrideRegValue_DacFxDependenciesPath = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "DacFxDependenciesPath", string.Empty);
            // Both DacFx limits default to 0.
            OverrideRegValue_MaxDacFxMemoryLimitInMB = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt(
                "MaxDacFxMemoryLimitInMB", 0);
            OverrideRegValue_MaxDacFxCpuPercentLimit = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt(
                "MaxDacFxCpuPercentLimit", 0);
            // 10 * 1024 * 1024u gives 10485760; the next two defaults work out to 52428800 and
            // 104857600.
            OverrideRegValue_MaxParameterizedSourceFileBytes = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt(
                "MaxParameterizedSourceFileBytes", 10 * 1024 * 1024u);
            OverrideRegValue_MaxParameterReplaceDataMemoryBytes = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt(
                "MaxParameterReplaceDataMemoryBytes", 50 * 1024 * 1024u);
            OverrideRegValue_MaxParameterTempFileSizeBytes = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt(
                "MaxParameterTempFileSizeBytes", 100 * 1024 * 1024u);
            OverrideRegValue_tracingDBConnectionString = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "tracingDBConnectionString", string.Empty);
            // The default keeps an unexpanded %WINDIR% token, and nothing in this class expands
            // it.
            OverrideRegValue_SourceControlHandler = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "SourceControlHandler", @"%WINDIR%\system32\sd.exe");
            // The default command and the what-if command below differ only by the -n flag.
            OverrideRegValue_SourceControlDefaultCommand = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "SourceControlDefaultCommand", "sd sync ...");
            OverrideRegValue_SourceControlWhatIfCommand = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "SourceControlWhatIfCommand", "sd sync -n ...");
            OverrideRegValue_SourceControlWhatIfDestinationCommand = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool(
                "SourceControlWhatIfCommand", false);
            OverrideRegValue_AppWarmUpBetaVer = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "AppWarmUpBetaVer", string.Empty);
            OverrideRegValue_DynIPResBetaVer = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "DynIPResBetaVer", string.Empty);
            // Defaults to 0, while the header limit below defaults to 128 * 1024 = 131072.
            OverrideRegValue_ZipMaxDeflatedSizeInBytes = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt(
                "ZipMaxDeflatedSizeInBytes", 0);
            OverrideRegValue_HeaderMaxDeflatedSizeInBytes = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueUInt(
                "HeaderMaxDeflatedSizeInBytes", 128 * 1024);
            // AlwaysUseProxySettings defaults to false.
            OverrideRegValue_AlwaysUseProxySettings = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueBool(
                "AlwaysUseProxySettings", false);
            // An int setting that defaults to 0.
            OverrideRegValue_RenameLockedFiles = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt(
                "RenameLockedFiles", 0);
            // The default is ".dll;", with a trailing semicolon.
            OverrideRegValue_LockedFileExtensions = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueString(
                "LockedFileExtensions", ".dll;");
            // Defaults to 1 and is placed only in PolicyRegValues, so it is read from the policy
            // key and not the main key.
            OverrideRegValue_EnableTelemetry = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValueInt(
                "EnableTelemetry", 1);

            // Load runs over this array in the order listed, once per reload of the main key.
            Values = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValue[] {
                OverrideRegValue_Delocalize,
                OverrideRegValue_InstallPath,
                OverrideRegValue_InstallPath_x64,
                OverrideRegValue_InstallPath_x86,
                OverrideRegValue_MySqlDumpPath,
                OverrideRegValue_SqliteDumpPath,
                OverrideRegValue_SendAllErrorsToClient,
                OverrideRegValue_IgnoreAdminOrLocal,
                OverrideRegValue_Version,
                OverrideRegValue_MinimumSupportedVersion,
                OverrideRegValue_EnabledTraceSources,
                OverrideRegValue_EnabledTraceLevel,
                OverrideRegValue_AppStoreEnabled,
                OverrideRegValue_SMOMinVersion,
                OverrideRegValue_SMOVersionToUse,
                OverrideRegValue_DBConnectionTimeout,
                OverrideRegValue_DBCommandTimeout,
                OverrideRegValue_CeScripterMinVersion,
                OverrideRegValue_SerializeFRNs,
                OverrideRegValue_AlwaysSortDirectories,
                OverrideRegValue_StreamIdleTimeMilliseconds,
                OverrideRegValue_SerializationBufferSize,
                OverrideRegValue_SerializationBufferMaxReadSize,
                OverrideRegValue_WMSVCTracing,
                OverrideRegValue_MaxSiteConnections,
                OverrideRegValue_UseDbForEvents,
                OverrideRegValue_EnableFileSizeAllocation,
                OverrideRegValue_DisableRawRequestStream,
                OverrideRegValue_ProcessIdTempPath,
                OverrideRegValue_DacFxPath,
                OverrideRegValue_DacFxDependenciesPath,
                OverrideRegValue_tracingDBConnectionString,
                OverrideRegValue_SourceControlHandler,
                OverrideRegValue_SourceControlDefaultCommand,
                OverrideRegValue_SourceControlWhatIfCommand,
                OverrideRegValue_AppWarmUpBetaVer,
                OverrideRegValue_DynIPResBetaVer,
                OverrideRegValue_ZipMaxDeflatedSizeInBytes,
                OverrideRegValue_HeaderMaxDeflatedSizeInBytes,
                OverrideRegValue_MaxDeflatedObjectSizeInBytes,
                OverrideRegValue_MaxDacFxMemoryLimitInMB,
                OverrideRegValue_MaxDacFxCpuPercentLimit,
                OverrideRegValue_MaxParameterizedSourceFileBytes,
                OverrideRegValue_MaxParameterReplaceDataMemoryBytes,
                OverrideRegValue_MaxParameterTempFileSizeBytes,
                OverrideRegValue_AlwaysUseProxySettings,
                OverrideRegValue_RenameLockedFiles,
                OverrideRegValue_LockedFileExtensions,
            };

            // The policy key gets its own group, so a policy change reloads only these values.
            PolicyRegValues = new Microsoft.Web.Deployment.DeploymentRegistryValuesHelper.RegValue[] {
                 OverrideRegValue_EnableTelemetry,
             };

            // Read values
            ReadRegistryValues();
            // The first read runs here, before the watcher is given its callback, so the initial
            // load happens on this constructor call whatever the watcher does.
            registryWatcher.ChangeCallback += this.ReadRegistryValues;

            // The policy group loads after the main group, and with no LoadedCallback set yet,
            // neither load notifies anyone.
            ReadPolicyRegistryValues();
            policyRegistryWatcher.ChangeCallback += this.ReadPolicyRegistryValues;
        }

        #region IDisposable
        /// <summary>
        /// Copies the watcher to a local and nulls the field before disposing it, so a second
        /// Dispose finds null and does nothing.
        /// </summary>
        public void Dispose() {
            IDisposable tmpkey = registryWatcher;

            registryWatcher = null;

            if (tmpkey != null) {
                tmpkey.Dispose();
            }
            GC.SuppressFinalize(this);
        }
        #endregion

        //Force reresh from registry
        public void Refresh() {
            // Calls StartWatching on the main watcher alone; what that triggers is up to
            // RegistryKeyWatcher.
            registryWatcher.StartWatching();
        }

        /// <summary>
        /// A plain field behind this property, so assigning a handler replaces any earlier one
        /// instead of adding to it.
        /// </summary>
        public Delegates.Actions.ChangeHandler LoadedCallback {
            get { return loadedCallback; }
            set { loadedCallback = value; }
        }

        #region Lazy Update from registry, triggered by callback if the orginal key was updated
        /// <summary>
        /// OpenSubKey opens read-only and returns null when the key is absent; that null is passed
        /// to every Load, and using accepts a null key. The key is closed before the callback runs.
        /// </summary>
        void ReadRegistryValues() {
            using (RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(DorvoDex3RegKeyPath)) {
                foreach (var i in Values) {
                    i.Load(rKey);
                }
            }

            // Fires once per reload, after every value in the group has loaded.
            if (LoadedCallback != null) {
                LoadedCallback();
            }
        }

        /// <summary>
        /// The same steps as ReadRegistryValues over the policy key and PolicyRegValues; both share
        /// LoadedCallback, so a handler cannot tell which group changed.
        /// </summary>
        void ReadPolicyRegistryValues() {
            using (RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(DorvoDex3PolicyRegKeyPath)) {
                foreach (var i in PolicyRegValues) {
                    i.Load(rKey);
                }
            }

            if (LoadedCallback != null) {
                LoadedCallback();
            }
        }
        #endregion

        #region Registry Override Utils
        /// <summary>
        /// Each property reads the live value object, so two reads may differ if a watcher reload
        /// happens in between.
        /// </summary>
        public bool Delocalize { get { return OverrideRegValue_Delocalize.Value; } }
        public string InstallPath { get { return OverrideRegValue_InstallPath.Value; } }
        public string InstallPathX64 { get { return OverrideRegValue_InstallPath_x64.Value; } }
        public string InstallPathX86 { get { return OverrideRegValue_InstallPath_x86.Value; } }
        public string MySqlDumpPath { get { return OverrideRegValue_MySqlDumpPath.Value; } }
        public string SqliteDumpPath { get { return OverrideRegValue_SqliteDumpPath.Value; } }
        public bool SendAllErrorsToClient { get { return OverrideRegValue_SendAllErrorsToClient.Value; } }
        public bool AppStoreEnabled { get { return OverrideRegValue_AppStoreEnabled.Value; } }
        public bool IgnoreAdminOrLocal { get { return OverrideRegValue_IgnoreAdminOrLocal.Value; } }
        /// <summary>
        /// Null unless the registry supplies a version.
        /// </summary>
        public Version Version { get { return OverrideRegValue_Version.Value; } }
        public Version MinimumSupportedVersion { get { return OverrideRegValue_MinimumSupportedVersion.Value; } }
        /// <summary>
        /// -1 unless the registry overrides it.
        /// </summary>
        public int EnabledTraceSources { get { return OverrideRegValue_EnabledTraceSources.Value; } }
        public int EnabledTraceLevel { get { return OverrideRegValue_EnabledTraceLevel.Value; } }
        public Version SmoMinVersion { get { return OverrideRegValue_SMOMinVersion.Value; } }
        public Version SmoVersionToUse { get { return OverrideRegValue_SMOVersionToUse.Value; } }
        // DB operations are considered interactive vs exec 
        public uint DbConnectionTimeout { get { return (uint)OverrideRegValue_DBConnectionTimeout.Value; } }
        // Execute which may execute a script and exec will be higher than interactive
        public uint DbCommandTimeout { get { return (uint)OverrideRegValue_DBCommandTimeout.Value; } }
        public Version CeScripterMinVersion { get { return OverrideRegValue_CeScripterMinVersion.Value; } }
        public bool AlwaysSortDirectories { get { return OverrideRegValue_AlwaysSortDirectories.Value; } }
        public bool SerializeFrns { get { return OverrideRegValue_SerializeFRNs.Value; } }

        // Serializer Config
        public int StreamIdleTimeMilliseconds { get { return (int)OverrideRegValue_StreamIdleTimeMilliseconds.Value; } }
        public int SerializationBufferSize { get { return (int)OverrideRegValue_SerializationBufferSize.Value; } }
        public uint SerializationBufferMaxReadSize { get { return (uint)OverrideRegValue_SerializationBufferMaxReadSize.Value; } }
        public int TraceEventBufferSize { get { return OverrideRegValue_TraceEventBufferSize.Value; } }
        public bool WmsvcTracing { get { return OverrideRegValue_WMSVCTracing.Value; } }
        public int MaxSiteConnections { get { return OverrideRegValue_MaxSiteConnections.Value; } }
        public bool UseDbForEvents { get { return OverrideRegValue_UseDbForEvents.Value; } }
        public bool EnableFileSizeAllocation { get { return OverrideRegValue_EnableFileSizeAllocation.Value; } }
        /// <summary>
        /// Empty string unless set in the registry.
        /// </summary>
        public string TracingDbConnectionString { get { return OverrideRegValue_tracingDBConnectionString.Value; } }

        // Raw content optimization
        public bool DisableRawRequestStream { get { return OverrideRegValue_DisableRawRequestStream.Value; } }

        public string DacFxPath { get { return OverrideRegValue_DacFxPath.Value; } }

        public string DacFxDependenciesPath { get { return OverrideRegValue_DacFxDependenciesPath.Value; } }

        /// <summary>
        /// Falls back to the process temp directory captured in TempPath.
        /// </summary>
        public string ProcessIdTempPath { get { return OverrideRegValue_ProcessIdTempPath.Value; } }

        public string SourceControlHandler { get { return OverrideRegValue_SourceControlHandler.Value; } }

        public string SourceControlDefaultCommand { get { return OverrideRegValue_SourceControlDefaultCommand.Value; } }

        public string SourceControlWhatIfCommand { get { return OverrideRegValue_SourceControlWhatIfCommand.Value; } }

        public bool SourceControlWhatIfEnabled { get { return OverrideRegValue_SourceControlWhatIfDestinationCommand.Value; } }

        public string AppWarmUpBetaVer { get { return OverrideRegValue_AppWarmUpBetaVer.Value; } }

        public string DynIpResBetaVer { get { return OverrideRegValue_DynIPResBetaVer.Value; } }

        /// <summary>
        /// 0 by default; what 0 means is left to callers.
        /// </summary>
        public uint ZipMaxDeflatedSize { get { return OverrideRegValue_ZipMaxDeflatedSizeInBytes.Value; } }

        public uint HeaderMaxDeflatedSize { get { return OverrideRegValue_HeaderMaxDeflatedSizeInBytes.Value; } }

        public uint MaxDeflatedObjectSize { get { return OverrideRegValue_MaxDeflatedObjectSizeInBytes.Value; } }

        /// <summary>
        /// Returns the stored number as is, with no unit conversion; the default is 0.
        /// </summary>
        public uint MaxDacFxMemoryLimit { get { return OverrideRegValue_MaxDacFxMemoryLimitInMB.Value; } }

        public uint MaxDacFxCpuPercentLimit { get { return OverrideRegValue_MaxDacFxCpuPercentLimit.Value; } }

        public uint MaxParameterizedSourceFileBytes { get { return (uint)OverrideRegValue_MaxParameterizedSourceFileBytes.Value; } }

        public uint MaxParameterReplaceDataMemoryBytes { get { return (uint)OverrideRegValue_MaxParameterReplaceDataMemoryBytes.Value; } }

        public uint MaxParameterTempFileSizeBytes { get { return (uint)OverrideRegValue_MaxParameterTempFileSizeBytes.Value; } }

        public bool AlwaysUseProxySettings { get { return OverrideRegValue_AlwaysUseProxySettings.Value; } }

        /// <summary>
        /// 0 by default.
        /// </summary>
        public int RenameLockedFiles { get { return (int)OverrideRegValue_RenameLockedFiles.Value; } }

        public string LockedFileExtensions { get { return (string)OverrideRegValue_LockedFileExtensions.Value; } }

        /// <summary>
        /// Comes from the policy key, not the main key; the default is 1.
        /// </summary>
        public int EnableTelemetry { get { return OverrideRegValue_EnableTelemetry.Value; } }
        #endregion
    }
}
