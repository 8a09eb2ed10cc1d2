/*
 * Trace event that carries a process exit code and a message. It is logged at Warning unless an
 * internal caller picks another level.
 */
using System;
using System.Diagnostics;

namespace ProcessErrors
{
    [Serializable]
    public class ProcessExitException : Tracing3.TraceEvent
    {
        private string message;
        private int exitCode;

        public ProcessExitException(string message, int exitCode) : this(TraceLevel.Warning, message, exitCode) { }

        internal ProcessExitException(TraceLevel level, string message, int exitCode) : base(level)
        {
            this.exitCode = exitCode;

            // A null or empty message is replaced by a generated one; for example, exit code 3
            // gives "Process exited with '3'".
            if (String.IsNullOrEmpty(message))
            {
                this.message = an.StringFormatter.Format("Process exited with '{0}'", new object[] { this.exitCode });
            }
            else
            {
                this.message = message;
            }
        }

        public override string Message
        {
            get { return this.message; }
        }

        public int ExitCode
        {
            get { return this.exitCode; }
        }
    }
}
