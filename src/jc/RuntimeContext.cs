using System;

namespace jc
{
    /// <summary>
    /// What the running platform offers: Windows paths and file calls, or those of the runtime.
    /// </summary>
    internal static class RuntimeContext
    {
        /// <summary>
        /// True on Unix and macOS, where Mono runs the program.
        /// </summary>
        internal static bool IsNonWindowsPlatform
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX;
            }
        }

        /// <summary>
        /// Off Windows the runtime takes paths of any length as they are.
        /// </summary>
        internal static bool IsLongPathSupported
        {
            get { return IsNonWindowsPlatform; }
        }

        /// <summary>
        /// Off Windows files are opened through the runtime's streams, not CreateFile.
        /// </summary>
        internal static bool UseManagedFileIo
        {
            get { return IsNonWindowsPlatform; }
        }

        /// <summary>
        /// Off Windows file metadata comes from the runtime's System.IO, not the native calls that
        /// take extended-length paths.
        /// </summary>
        internal static bool IsRuntime
        {
            get { return IsNonWindowsPlatform; }
        }

        /// <summary>
        /// When set, the registry skip directives and the forwarding of events to the tracing
        /// library are left out.
        /// </summary>
        internal static bool jzg { get; set; }
    }
}
