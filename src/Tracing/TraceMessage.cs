/*
 * A trace event whose text is built from a format code and its arguments each time Message is
 * read, not when the event is created.
 */
using System;
using System.Diagnostics;
using an;
using Tracing3;

namespace Tracing
{
    [Serializable]
    internal class TraceMessage : TraceEvent
    {
        private string _code;
        private object[] _arg;

        internal TraceMessage(TraceLevel traceLevel, string code, params object[] arg)
            : base(traceLevel)
        {
            _code = code;
            _arg = arg;
        }

        public override string Message
        {
            get
            {
                return StringFormatter.Format(_code, _arg);
            }
        }
    }
}
