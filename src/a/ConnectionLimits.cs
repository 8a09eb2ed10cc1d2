using System.Diagnostics;

namespace a
{
    /// <summary>
    /// Which log messages get traced locally: a message passes when its TraceLevel is at or below
    /// LevelThreshold and its LogLevel shares a bit with KeywordMask.
    /// </summary>
    internal static class ConnectionLimits
    {
        internal static int KeywordMask = -1;

        internal static int LevelThreshold = (int)TraceLevel.Info;

        /// <summary>
        /// Non-zero when a file locked by another process is copied aside and back before its
        /// write is tried again (the registry's RenameLockedFiles).
        /// </summary>
        internal static int LockedFileMode
        {
            get { return Settings.RenameLockedFiles; }
        }

        /// <summary>
        /// The extensions of the files LockedFileMode applies to (the registry's
        /// LockedFileExtensions).
        /// </summary>
        internal static string LockedFileExtensions
        {
            get { return Settings.LockedFileExtensions; }
        }

        /// <summary>
        /// When set, a file written from a known size is first extended to that size (the
        /// registry's EnableFileSizeAllocation).
        /// </summary>
        internal static bool PreallocateFiles
        {
            get { return Settings.EnableFileSizeAllocation; }
        }

        private static DeploymentSettings.RegistrySettings _settings;

        /// <summary>
        /// The tool's registry settings, read on first use.
        /// </summary>
        private static DeploymentSettings.RegistrySettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new DeploymentSettings.RegistrySettings();
                }
                return _settings;
            }
        }

        /// <summary>
        /// When set, the folder table of the change journal (file reference numbers to names) is
        /// kept in a file between runs (the registry's SerializeFRNs).
        /// </summary>
        internal static bool SerializeFrns
        {
            get { return Settings.SerializeFrns; }
        }

        /// <summary>
        /// The registry's InstallPath; empty when absent.
        /// </summary>
        internal static string InstallPath
        {
            get { return Settings.InstallPath; }
        }

        /// <summary>
        /// The 32-bit install path (InstallPath_x86) that a 32-bit process on 64-bit Windows reads;
        /// empty when absent.
        /// </summary>
        internal static string WowInstallPath
        {
            get { return Settings.InstallPathX86; }
        }

        /// <summary>
        /// The registry's Version; null when absent.
        /// </summary>
        internal static System.Version ProductVersionOverride
        {
            get { return Settings.Version; }
        }

        /// <summary>
        /// The registry's MinimumSupportedVersion; null when absent.
        /// </summary>
        internal static System.Version MinimumVersionOverride
        {
            get { return Settings.MinimumSupportedVersion; }
        }

        /// <summary>
        /// The most bytes of an XML file a parameter entry reads, or of a value file named in a
        /// parameter value; 0: no limit.
        /// </summary>
        internal static uint MaxParameterFileSize;

        /// <summary>
        /// The most bytes of an object's content a parameter entry copies to rewrite it; 0: no
        /// limit.
        /// </summary>
        internal static uint MaxContentSize;

        /// <summary>
        /// The most bytes (two per character) of replacement values one parameter entry writes
        /// into one object; 0: no limit.
        /// </summary>
        internal static uint MaxReplacementDataSize;

        /// <summary>
        /// The most bytes that extracting a package's files may write in all; 0: no limit.
        /// </summary>
        internal static uint MaxBufferSize;

        /// <summary>
        /// The buffer size, in bytes, of the streams a package is written to and read from
        /// (registry SerializationBufferSize; 64 KB by default).
        /// </summary>
        internal static int SerializationBufferSize
        {
            get { return Settings.SerializationBufferSize; }
        }

        /// <summary>
        /// The most bytes one string or value of a package stream may take
        /// (registry SerializationBufferMaxReadSize; 512 KB by default).
        /// </summary>
        internal static uint SerializationBufferMaxReadSize
        {
            get { return Settings.SerializationBufferMaxReadSize; }
        }

        /// <summary>
        /// The most bytes a serialized object (an exception, provider settings) read from a
        /// package may take once inflated (registry MaxDeflatedObjectSizeInBytes; 1 MB by default).
        /// </summary>
        internal static uint MaxDeflatedObjectSize
        {
            get { return Settings.MaxDeflatedObjectSize; }
        }

        /// <summary>
        /// The buffer size, in bytes, of the stream trace events are written to
        /// (registry TraceEventBufferSize; 64 KB by default).
        /// </summary>
        internal static int TraceEventBufferSize
        {
            get { return Settings.TraceEventBufferSize; }
        }

        /// <summary>
        /// Reads the registry settings now, so that the agent's limits are set before its first
        /// request is parsed.
        /// </summary>
        internal static void EnsureInitialized()
        {
            System.GC.KeepAlive(Settings);
        }

        /// <summary>
        /// Set where the agent runs in the process of its client, which reads its results from a
        /// queue instead of a response; the web host's agent leaves it unset.
        /// </summary>
        internal static bool IsInProcess;

        /// <summary>
        /// The most bytes a serialized header value (options, settings, rules) may take once
        /// inflated (registry HeaderMaxDeflatedSizeInBytes).
        /// </summary>
        internal static uint MaxStringLength
        {
            get { return Settings.HeaderMaxDeflatedSize; }
        }

        /// <summary>
        /// The most bytes the inflated content of a package's files may take in one sync
        /// (registry ZipMaxDeflatedSizeInBytes); 0: no limit.
        /// </summary>
        internal static uint MaxUncompressedSize
        {
            get { return Settings.ZipMaxDeflatedSize; }
        }

        /// <summary>
        /// The idle time, in milliseconds, after which an agent's request stream is read ahead and
        /// a trace connection no sync took is dropped (registry StreamIdleTimeMilliseconds).
        /// </summary>
        internal static int StreamIdleTime
        {
            get { return Settings.StreamIdleTimeMilliseconds; }
        }

        /// <summary>
        /// The agent reads a request's body as the web host streams it, unless the registry's
        /// DisableRawRequestStream makes it read the preloaded body.
        /// </summary>
        internal static bool EnableRawRequestStream
        {
            get { return !Settings.DisableRawRequestStream; }
        }

        /// <summary>
        /// The agent asks local and administrator requests for credentials too (registry
        /// IgnoreAdminOrLocal).
        /// </summary>
        internal static bool IgnoreAdminOrLocal
        {
            get { return Settings.IgnoreAdminOrLocal; }
        }

        /// <summary>
        /// Non-zero where sync events may be reported to the IDE's telemetry (registry
        /// EnableTelemetry).
        /// </summary>
        internal static int TelemetryMode
        {
            get { return Settings.EnableTelemetry; }
        }

        /// <summary>
        /// Set for a test run of the agent that asks no request for credentials.
        /// </summary>
        internal static bool DisableAuthentication;

        /// <summary>
        /// The program sourceControl runs (registry SourceControlHandler; environment variables
        /// are expanded by the caller).
        /// </summary>
        internal static string SourceControlTempPath
        {
            get { return Settings.SourceControlHandler; }
        }

        /// <summary>
        /// The command line sourceControl hands its program, its first word the program's name
        /// (registry SourceControlDefaultCommand), unless the provider's "command" setting gives
        /// one.
        /// </summary>
        internal static string DefaultCommand
        {
            get { return Settings.SourceControlDefaultCommand; }
        }

        /// <summary>
        /// The command line sourceControl hands its program in a what-if run (registry
        /// SourceControlWhatIfCommand).
        /// </summary>
        internal static string WhatIfCommand
        {
            get { return Settings.SourceControlWhatIfCommand; }
        }

        /// <summary>
        /// When set, sourceControl waits for its program with its output redirected and traced
        /// line by line. Set by default: the command runner always reads the program's output,
        /// which needs the streams redirected.
        /// </summary>
        internal static bool IsSynchronous = true;

        /// <summary>
        /// The longest a database connection may take to open, in seconds (registry
        /// DBConnectionTimeout); a connection string asking for more is capped to it.
        /// </summary>
        internal static uint ConnectionTimeout
        {
            get { return Settings.DbConnectionTimeout; }
        }

        /// <summary>
        /// The longest a database command may run, in seconds (registry DBCommandTimeout): the
        /// default of a provider's commandTimeout and its cap.
        /// </summary>
        internal static uint MaximumCommandTimeout
        {
            get { return Settings.DbCommandTimeout; }
        }

        /// <summary>
        /// The memory (MB) a DacFx run out of process may take (registry MaxDacFxMemoryLimitInMB);
        /// 0 for no limit.
        /// </summary>
        internal static uint MaxConnections
        {
            get { return Settings.MaxDacFxMemoryLimit; }
        }

        /// <summary>
        /// The CPU rate (percent) a DacFx run out of process may take (registry
        /// MaxDacFxCpuPercentLimit); 0 for no limit.
        /// </summary>
        internal static uint MaxRequests
        {
            get { return Settings.MaxDacFxCpuPercentLimit; }
        }

        /// <summary>
        /// The database dump tools (registry SqliteDumpPath, MySqlDumpPath); empty when unset.
        /// </summary>
        internal static string SqliteDumpPath
        {
            get { return Settings.SqliteDumpPath; }
        }

        internal static string MySqlDumpPath
        {
            get { return Settings.MySqlDumpPath; }
        }
    }
}
