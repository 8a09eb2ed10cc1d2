/*
 * Writes errors and connection notes to System.Diagnostics.Trace, but only while IsEnabled is
 * true; otherwise every call, Flush included, does nothing.
 */
using System.Diagnostics;

namespace Microsoft.Web.Deployment.Tracing
{
    /// <summary>
    /// The site log of a hosted website. It writes nothing until a host turns it on.
    /// </summary>
    internal static class SiteExtensionLogger
    {
        /// <summary>
        /// Starts false, so nothing is written until a host sets it.
        /// </summary>
        internal static bool IsEnabled { get; set; }

        internal static void LogError(string components, string operation, string message)
        {
            Write(TraceEventType.Error, components, operation, message);
        }

        internal static void LogDeploymentException(string components, string operation, string message)
        {
            // Writes exactly as LogError does: the two differ only in name.
            Write(TraceEventType.Error, components, operation, message);
        }

        internal static void LogConnectionInfo(string components, string operation)
        {
            // The empty message still gets joined, so the line ends with one trailing space.
            Write(TraceEventType.Information, components, operation, string.Empty);
        }

        internal static void Flush()
        {
            if (IsEnabled)
            {
                Trace.Flush();
            }
        }

        static void Write(TraceEventType type, string components, string operation, string message)
        {
            if (IsEnabled)
            {
                // Fields are joined with single spaces into one line, with the event type's name
                // as the category, for example "Error".
                Trace.WriteLine(string.Join(" ", components, operation, message), type.ToString());
            }
        }
    }
}
