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
    }
}
