/*
 * Holds setting names as compile-time string constants, so each name is spelled in only one place.
 * The string value, not the C# identifier, is the name itself. Several values differ in case from
 * their identifiers, so renaming an identifier must leave its value as written.
 */
namespace Settings
{
    static class SettingNames
    {
        /// <summary>
        /// Stands apart from the others and is spelled all in lower case.
        /// </summary>
        internal const string Delocalize = "delocalize";

        /// <summary>
        /// One base name plus variants with "_x64" and "_x86" appended, one per architecture.
        /// </summary>
        internal const string InstallPath = "InstallPath";
        internal const string InstallPathX64 = "InstallPath_x64";
        internal const string InstallPathX86 = "InstallPath_x86";
        internal const string MySqlDumpPath = "MySqlDumpPath";
        internal const string SqliteDumpPath = "SqliteDumpPath";
        internal const string SendAllErrorsToClient = "SendAllErrorsToClient";
        internal const string IgnoreAdminOrLocal = "IgnoreAdminOrLocal";
        internal const string Version = "Version";
        internal const string AppStoreEnabled = "AppStoreEnabled";
        internal const string MinimumSupportedVersion = "MinimumSupportedVersion";
        internal const string EnabledTraceSources = "EnabledTraceSources";
        internal const string EnabledTraceLevel = "EnabledTraceLevel";
        /// <summary>
        /// The value keeps "SMO" in capitals, unlike the identifier.
        /// </summary>
        internal const string SmoMinVersion = "SMOMinVersion";
        internal const string CeScripterMinVersion = "CeScripterMinVersion";
        /// <summary>
        /// The value ends in "FRNs", not the identifier's "Frns".
        /// </summary>
        internal const string SerializeFrns = "SerializeFRNs";
        internal const string AlwaysSortDirectories = "AlwaysSortDirectories";
        /// <summary>
        /// Units are part of these names: milliseconds here, bytes in the buffer sizes.
        /// </summary>
        internal const string StreamIdleTimeMilliseconds = "StreamIdleTimeMilliseconds";
        internal const string SerializationBufferSize = "SerializationBufferSize";
        internal const string SerializationBufferMaxReadSize = "SerializationBufferMaxReadSize";
        internal const string TraceEventBufferSize = "TraceEventBufferSize";
        /// <summary>
        /// The value is "WMSVCTracing", all capitals before "Tracing".
        /// </summary>
        internal const string WmsvcTracing = "WMSVCTracing";
        internal const string MaxSiteConnections = "MaxSiteConnections";
        internal const string UseDbForEvents = "UseDbForEvents";
        /// <summary>
        /// The only value besides "delocalize" that starts in lower case, with "DB" in capitals.
        /// </summary>
        internal const string TracingDbConnectionString = "tracingDBConnectionString";
        internal const string SourceControlHandler = "SourceControlHandler";
        internal const string SourceControlDefaultCommand = "SourceControlDefaultCommand";
        internal const string SourceControlWhatIfCommand = "SourceControlWhatIfCommand";
        internal const string SourceControlDontUseJobObject = "SourceControlDontUseJobObject";
        internal const string SmoVersionToUse = "SMOVersionToUse";
        /// <summary>
        /// Values spell "DB" in capitals; the timeouts are named without a unit.
        /// </summary>
        internal const string DbConnectionTimeout = "DBConnectionTimeout";    
        internal const string DbCommandTimeout = "DBCommandTimeout";
        internal const string AppWarmUpBetaVer = "AppWarmUpBetaVer";
        internal const string DynIpResBetaVer = "DynIPResBetaVer";
        internal const string EnableTelemetry = "EnableTelemetry";
        internal const string DisableRawRequestStream = "DisableRawRequestStream";
        internal const string ProcessIdTempPath = "ProcessIdTempPath";
        internal const string EnableFileSizeAllocation = "EnableFileSizeAllocation";
        internal const string DacFxPath = "DacFxPath";
        internal const string DacFxDependenciesPath = "DacFxDependenciesPath";
        /// <summary>
        /// The value ends in "MB" while the identifier ends in "Mb"; the next setting is a percent.
        /// </summary>
        internal const string MaxDacFxMemoryLimitInMb = "MaxDacFxMemoryLimitInMB";
        internal const string MaxDacFxCpuPercentLimit = "MaxDacFxCpuPercentLimit";
        /// <summary>
        /// These limits, like the deflated-size ones below, carry their unit, bytes, in the name.
        /// </summary>
        internal const string MaxParameterizedSourceFileBytes = "MaxParameterizedSourceFileBytes";
        internal const string MaxParameterReplaceDataMemoryBytes = "MaxParameterReplaceDataMemoryBytes";
        internal const string MaxParameterTempFileSizeBytes = "MaxParameterTempFileSizeBytes";
        internal const string ZipMaxDeflatedSizeInBytes = "ZipMaxDeflatedSizeInBytes";
        internal const string HeaderMaxDeflatedSizeInBytes = "HeaderMaxDeflatedSizeInBytes";
        internal const string MaxDeflatedObjectSizeInBytes = "MaxDeflatedObjectSizeInBytes";
        internal const string AlwaysUseProxySettings = "AlwaysUseProxySettings";

        /// <summary>
        /// Kept apart from the list above, together with the extension list that follows.
        /// </summary>
        internal const string RenameLockedFiles = "RenameLockedFiles";

        /// <summary>
        /// Plural name; the setting's format is not fixed by this class.
        /// </summary>
        internal const string LockedFileExtensions = "LockedFileExtensions";
    }
}
