/*
 * Serializable trace event carrying a fixed message. The internal constructor formats the text
 * with its arguments through StringFormatter once, and the public one stores the text unchanged.
 */
using System;

namespace App.Tracing
{
    [Serializable]
    public class FormattedTraceMessage : Tracing3.TraceEvent
    {
        string message;
        internal FormattedTraceMessage(System.Diagnostics.TraceLevel traceLevel, string message, params object[] info) :this(traceLevel, an.StringFormatter.Format(message, info)) { }

        public FormattedTraceMessage(System.Diagnostics.TraceLevel traceLevel, string message) : base(traceLevel) { this.message = message; }
        #region IRichTraceEvent Members

        public override string Message
        {
            get { return message; }
        }
        #endregion
    }
}
