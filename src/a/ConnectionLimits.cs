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
    }
}
