/*
 * A trace event at Verbose level that keeps a format string and its arguments. The text is
 * formatted each time Message is read, not when the event is built.
 */
using Tracing3;

namespace TraceMessages
{
    class FormattedTraceMessage : TraceEvent
    {
        private string _format;
        private object[] _parameters;

        internal FormattedTraceMessage(string format, params object[] parameters)
            :base(System.Diagnostics.TraceLevel.Verbose)
        {
            _format = format;
            _parameters = parameters;
        }

        public override string Message
        {
            get
            {
                return an.StringFormatter.Format(_format, _parameters);
            }
        }
    }  
}
