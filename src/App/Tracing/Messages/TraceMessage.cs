/*
 * Trace event carrying a fixed message at the given level; a null message is stored as empty, so
 * Message never returns null.
 */
namespace App.Tracing.Messages
{
    class TraceMessage : Tracing3.TraceEvent
    {
        string message;

        public TraceMessage(System.Diagnostics.TraceLevel traceLevel, string message)
            : base(traceLevel)
        {
            this.message = message ?? string.Empty;
        }

        public override string Message
        {
            get { return message; }
        }
    }
}
