/*
 * Turns each kind of deployment event into one TraceEvent call on a shared TraceSource, with a
 * fixed event id per kind (1 connection info, 2 deployment exception, 3 error, 4 info, 5 verbose,
 * 6 warning) and the fields joined into a single text.
 */
using System.Diagnostics;

namespace Microsoft.Web.Deployment.Tracing
{
    /// <summary>
    /// Writes the forwarded trace events to one trace source, one event id per kind. The source
    /// writes nothing until the program's configuration gives it a level and listeners.
    /// </summary>
    internal static class WebDeployEventWriter
    {
        /// <summary>
        /// One static source serves every caller; it is looked up by its name in configuration, so
        /// that name must not change.
        /// </summary>
        static readonly TraceSource Source = new TraceSource("DorvoDex-Deployment");

        internal static void EventWriteConnectionInfo(string components, string operation, string parameters)
        {
            Write(TraceEventType.Information, 1, components, operation, parameters);
        }

        internal static void EventWriteDeploymentException(int id, string source, string message)
        {
            // The numeric id becomes the first text field; the TraceEvent id is still the fixed 2.
            Write(TraceEventType.Error, 2, id.ToString(), source, message);
        }

        internal static void EventWriteError(string components, string operation, string message, string exception)
        {
            // The only kind with four fields: the exception text comes after the message.
            Write(TraceEventType.Error, 3, components, operation, message, exception);
        }

        internal static void EventWriteInfo(string components, string operation, string message)
        {
            Write(TraceEventType.Information, 4, components, operation, message);
        }

        internal static void EventWriteVerbose(string components, string operation, string message)
        {
            Write(TraceEventType.Verbose, 5, components, operation, message);
        }

        internal static void EventWriteWarning(string components, string operation, string message)
        {
            Write(TraceEventType.Warning, 6, components, operation, message);
        }

        /// <summary>
        /// Fields are joined with single spaces, and a null field adds nothing between its
        /// separators; the source filters by the given type against its configured level.
        /// </summary>
        static void Write(TraceEventType type, int id, params string[] fields)
        {
            Source.TraceEvent(type, id, string.Join(" ", fields));
        }
    }
}
