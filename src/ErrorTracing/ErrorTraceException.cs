/*
 * Verbose trace event that keeps only the exception's Message text, captured at construction, and
 * reports it as its own Message.
 */
using System;
using System.Diagnostics;

namespace ErrorTracing
{
    internal class ErrorTraceException : Tracing3.TraceEvent
    {
        private string message;

        public ErrorTraceException(Exception exception) : base(TraceLevel.Verbose)
        {
            this.message = exception.Message;
        }

        public override string Message
        {
            get { return this.message; }
        }
    }
}
