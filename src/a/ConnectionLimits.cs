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
        /// write is tried again.
        /// </summary>
        internal static int LockedFileMode;

        /// <summary>
        /// The extensions of the files LockedFileMode applies to.
        /// </summary>
        internal static string LockedFileExtensions;

        /// <summary>
        /// When set, a file written from a known size is first extended to that size.
        /// </summary>
        internal static bool PreallocateFiles;
    }
}
