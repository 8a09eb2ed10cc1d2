namespace Deployment.Tracing {
    internal static class TraceListenerSetup {
        public static void AddTextFileListener(string fileName) {
            AddTextListener(fileName, false);
        }
        public static void AddFilteredTextFileListener(string fileName) {
            AddTextListener(fileName, true);
        }
        /// <summary>
        /// Adds at most one event log listener. The existing listeners are matched by full type
        /// name, ignoring case, rather than by type identity. A listener of that type loaded from
        /// another copy of the assembly therefore still counts and prevents a second one.
        /// </summary>
        public static void AddEventLogListener() {
            Microsoft.Web.Deployment.TraceListenerHelper.CustomEventLogTraceListener listener;
            System.Collections.IEnumerator enumerator = System.Diagnostics.Trace.Listeners.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    if (string.Equals(((System.Diagnostics.TraceListener)(enumerator.Current)).GetType().FullName, typeof(Microsoft.Web.Deployment.TraceListenerHelper.CustomEventLogTraceListener).FullName, System.StringComparison.OrdinalIgnoreCase)) {
                        return;
                    }
                }
            }
            finally {
                System.IDisposable disposable = (enumerator as System.IDisposable);
                if ((disposable != null)) {
                    disposable.Dispose();
                }
            }
            listener = new Microsoft.Web.Deployment.TraceListenerHelper.CustomEventLogTraceListener();
            listener.TraceOutputOptions = System.Diagnostics.TraceOptions.DateTime | System.Diagnostics.TraceOptions.Timestamp | System.Diagnostics.TraceOptions.ProcessId | System.Diagnostics.TraceOptions.ThreadId;
            System.Diagnostics.Trace.Listeners.Add(listener);
        }
        /// <summary>
        /// A new file listener is added on every call, with no check for an existing one, so
        /// repeated calls for the same file write each trace more than once. The all-traces filter
        /// is attached only when traceAll is true; otherwise the listener's default filtering
        /// applies.
        /// </summary>
        private static void AddTextListener(string fileName, bool traceAll) {
            System.Diagnostics.TraceListener listener = new Microsoft.Web.Deployment.TraceListenerHelper.SimpleTextFileTraceListener(fileName);
            listener.TraceOutputOptions = System.Diagnostics.TraceOptions.DateTime | System.Diagnostics.TraceOptions.Timestamp | System.Diagnostics.TraceOptions.ProcessId | System.Diagnostics.TraceOptions.ThreadId;
            if (traceAll) {
                listener.Filter = new Microsoft.Web.Deployment.TraceListenerHelper.AllTracesFilter();
            }
            System.Diagnostics.Trace.Listeners.Add(listener);
        }
    }
}
