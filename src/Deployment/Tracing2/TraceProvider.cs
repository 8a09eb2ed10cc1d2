/*
 * Trace event with a fixed message. Null or empty input is stored as an empty string, so Message
 * never returns null.
 */
using System.Diagnostics;
using Tracing3;

namespace Deployment.Tracing2
{
    internal class TraceProvider : TraceEvent
    {
        private string _message;

        public TraceProvider(TraceLevel level, string message) : base(level)
        {
            if (string.IsNullOrEmpty(message))
            {
                _message = string.Empty;
                return;
            }
            _message = message;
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
