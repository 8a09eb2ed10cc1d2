/*
 * Filters log messages and routes them to System.Diagnostics.Trace and TraceForwarder. A message
 * reaches Trace only when its TraceLevel is at or below the configured threshold and its LogLevel
 * shares a bit with the configured keyword mask. Forwarding follows its own rules per level:
 * errors and warnings are always forwarded, while info and verbose are forwarded only when
 * TraceForwarder reports neither kind one nor kind two. The *Event methods skip filtering
 * entirely, and the threshold and mask are read again on every check.
 */
using System.Diagnostics;
using DeploymentTracing;
using vz;

namespace App.TraceHelpers
{
    internal static class TraceHelper
    {
        private static int KeywordMask
        {
            get { return a.ConnectionLimits.KeywordMask; }
        }

        private static int LevelThreshold
        {
            get { return a.ConnectionLimits.LevelThreshold; }
        }

        /// <summary>
        /// Lower TraceLevel values are more severe (Off 0, Error 1, Warning 2, Info 3, Verbose 4);
        /// for example, a threshold of 2 enables Error and Warning but not Info.
        /// </summary>
        internal static bool IsLevelEnabled(TraceLevel traceLevel)
        {
            if ((int)traceLevel <= LevelThreshold)
            {
                return true;
            }
            return false;
        }

        private static bool IsLogLevelEnabled(LogLevel logLevel)
        {
            // LogLevel is tested as bit flags: a value of 4 passes with mask 6 and fails with mask
            // 3, and a LogLevel of 0 never passes.
            if (((int)logLevel & KeywordMask) == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The level is checked first, so the mask is read only when the level passes.
        /// </summary>
        private static bool IsTraceEnabled(TraceLevel traceLevel, LogLevel logLevel)
        {
            if (IsLevelEnabled(traceLevel))
            {
                return IsLogLevelEnabled(logLevel);
            }
            return false;
        }

        public static bool ShouldTrace(TraceLevel traceLevel, LogLevel logLevel)
        {
            return IsTraceEnabled(traceLevel, logLevel);
        }

        public static void LogError(LogLevel logLevel, string message)
        {
            LogErrorWithContext(string.Empty, string.Empty, "Generic", logLevel, message);
        }

        public static void LogErrorWithContext(string siteName, string appName, string category, LogLevel logLevel, string message)
        {
            if (IsTraceEnabled(TraceLevel.Error, logLevel))
            {
                Trace.TraceError(message);
            }
            // Forwarding to the site error log and to the error writer happens even when the Trace
            // output was filtered out; only errors carry the category.
            TraceForwarder.LogSiteError(siteName, message, category);
            TraceForwarder.WriteError(message, category, siteName, appName);
        }

        public static void LogWarning(LogLevel logLevel, string message)
        {
            LogWarningWithContext(string.Empty, string.Empty, logLevel, message);
        }

        public static void LogWarningWithContext(string siteName, string appName, LogLevel logLevel, string message)
        {
            if (IsTraceEnabled(TraceLevel.Warning, logLevel))
            {
                Trace.TraceWarning(message);
            }
            TraceForwarder.LogSiteConnectionInfo(siteName, message);
            TraceForwarder.WriteWarning(message, siteName, appName);
        }

        public static void LogInfo(LogLevel logLevel, string message)
        {
            LogInfoWithContext(string.Empty, string.Empty, logLevel, message);
        }

        public static void LogInfoWithContext(string siteName, string appName, LogLevel logLevel, string message)
        {
            if (IsTraceEnabled(TraceLevel.Info, logLevel))
            {
                Trace.TraceInformation(message);
            }
            // Info goes to no site log, and it is forwarded only when neither forwarder kind
            // applies.
            if (!TraceForwarder.IsKindOne() && !TraceForwarder.IsKindTwo())
            {
                TraceForwarder.WriteInfo(message, siteName, appName);
            }
        }

        /// <summary>
        /// Written to Trace without any level or mask check; note that appName comes before
        /// siteName here, the reverse of the *WithContext methods.
        /// </summary>
        public static void LogWarningEvent(string appName, string siteName, string message)
        {
            Trace.TraceWarning(message);
            TraceForwarder.WriteWarning(message, siteName, appName);
        }

        /// <summary>
        /// Also unfiltered; unlike LogInfoWithContext, it always logs to the site connection info
        /// and forwards whatever the forwarder kind.
        /// </summary>
        public static void LogInfoEvent(string appName, string siteName, string message)
        {
            TraceForwarder.LogSiteConnectionInfo(siteName, message);
            Trace.TraceInformation(message);
            TraceForwarder.WriteInfo(message, siteName, appName);
        }

        public static void LogMessage(TraceLevel traceLevel, LogLevel logLevel, string message)
        {
            LogMessageWithContext(string.Empty, string.Empty, "Generic", traceLevel, logLevel, message);
        }

        public static void LogMessageWithContext(string siteName, string appName, string category, TraceLevel traceLevel, LogLevel logLevel, string message)
        {
            // Off breaks out of the switch instead of returning, so the message is never traced
            // but still reaches the verbose forwarding below; any value outside the enum takes the
            // same path.
            switch (traceLevel)
            {
                case TraceLevel.Off:
                    break;
                case TraceLevel.Error:
                    LogErrorWithContext(siteName, appName, category, logLevel, message);
                    return;
                case TraceLevel.Warning:
                    LogWarningWithContext(siteName, appName, logLevel, message);
                    return;
                case TraceLevel.Info:
                    LogInfoWithContext(siteName, appName, logLevel, message);
                    return;
                case TraceLevel.Verbose:
                    // Verbose is 4, so it reaches Trace only when the threshold is at least 4 and
                    // the mask matches.
                    if (IsTraceEnabled(traceLevel, logLevel))
                    {
                        Trace.TraceInformation(message);
                    }
                    if (!TraceForwarder.IsKindOne() && !TraceForwarder.IsKindTwo())
                    {
                        TraceForwarder.WriteVerbose(message, siteName, appName);
                    }
                    return;
            }
            if (!TraceForwarder.IsKindOne() && !TraceForwarder.IsKindTwo())
            {
                TraceForwarder.WriteVerbose(message, siteName, appName);
            }
        }
    }
}
