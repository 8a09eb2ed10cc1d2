using System;
using System.Diagnostics;

namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// The trace listeners the agent adds to System.Diagnostics.Trace.
    /// </summary>
    internal static class TraceListenerHelper
    {
        /// <summary>
        /// Writes each trace to the Application event log under the program's name (Mono keeps no
        /// event log unless MONO_EVENTLOG_TYPE names one, and then writes nothing).
        /// </summary>
        internal class CustomEventLogTraceListener : TraceListener
        {
            private readonly EventLog _eventLog = new EventLog("Application", ".", "DorvoDex");

            public override void Write(string message)
            {
                WriteLine(message);
            }

            public override void WriteLine(string message)
            {
                _eventLog.WriteEntry(message);
            }
        }

        /// <summary>
        /// Appends each trace to a text file.
        /// </summary>
        internal class SimpleTextFileTraceListener : TextWriterTraceListener
        {
            public SimpleTextFileTraceListener(string fileName)
                : base(fileName)
            {
            }
        }

        /// <summary>
        /// Lets every trace through, whatever its level or source.
        /// </summary>
        internal class AllTracesFilter : TraceFilter
        {
            public override bool ShouldTrace(TraceEventCache cache, string source, TraceEventType eventType, int id, string formatOrMessage, object[] args, object data1, object[] data)
            {
                return true;
            }
        }
    }
}
