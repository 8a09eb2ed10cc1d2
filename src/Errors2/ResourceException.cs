/*
 * Carries a progress state and an unformatted message as a verbose-level trace event. The text is
 * built from the format and its arguments each time Message is read, not when the event is
 * created.
 */
using System;
using System.Diagnostics;
using Progress;
using Tracing3;

namespace Errors2 {

    [Serializable]
    public class ResourceException : TraceEvent {
        ProgressState errorCode;
        string messageFormat;
        object[] messageArgs;

        public ResourceException(ProgressState errorCode, string messageFormat, params object[] messageArgs)
            : base(TraceLevel.Verbose) {
                this.errorCode = errorCode;
                this.messageFormat = messageFormat;
                this.messageArgs = messageArgs;
        }

        public ProgressState ErrorCode {
            get {
                return errorCode;
            }
        }

        public override string Message {
            get {
                return an.StringFormatter.Format(messageFormat, messageArgs);
            }
        }
    }
}
