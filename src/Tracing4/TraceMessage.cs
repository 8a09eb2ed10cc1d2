/*
 * A serializable trace event carrying a message at a given level; a null or empty message is
 * stored as an empty string, so Message never returns null.
 */
using System;
using System.Diagnostics;
using Tracing3;

namespace Tracing4
{
    [Serializable]
    public class TraceMessage : TraceEvent
    {
        private string _message;

        public TraceMessage(TraceLevel traceLevel, string message)
            : base(traceLevel)
        {
            if (string.IsNullOrEmpty(message))
            {
                _message = string.Empty;
            }
            else
            {
                _message = message;
            }
        }

        public override string Message
        {
            get
            {
                return _message;
            }
        }
    }
}
