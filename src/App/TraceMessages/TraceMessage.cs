/*
 * A trace event whose message is fixed when it is built: the format overloads format their
 * arguments once in the constructor and default to the Verbose level, and Message returns the
 * stored text unchanged.
 */
using System.Diagnostics;
namespace App.TraceMessages
{
    internal class TraceMessage : Tracing3.TraceEvent
    {
        string m_simpleMessage;
        public TraceMessage(string format, params object[] arg)
            : this(TraceLevel.Verbose, format, arg)
        {
        }
        public TraceMessage(TraceLevel traceLevel, string format, params object[] arg)
            : this(traceLevel, an.StringFormatter.Format(format, arg))
        {
        }

        public TraceMessage(TraceLevel traceLevel, string trace)
            : base(traceLevel)
        {
            m_simpleMessage = trace;
        }
        public override string Message
        {
            get
            {
                return m_simpleMessage;
            }
        }
    }
}
