using System.Diagnostics;
using Tracing3;

namespace Commands
{
    /// <summary>
    /// One line a command line process wrote; the line itself is the message.
    /// </summary>
    internal class OutputTraceEvent : TraceEvent
    {
        string _data;

        public OutputTraceEvent(TraceLevel level, string data) : base(level)
        {
            _data = data ?? string.Empty;
        }

        public override string Message
        {
            get { return _data; }
        }
    }
}
