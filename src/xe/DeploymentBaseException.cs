/*
 * Provides the standard exception constructors plus two that build the message through
 * an.StringFormatter.Format before passing it to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace xe
{
    /// <summary>
    /// Base of the engine's own failures; its message can be built from a format string and
    /// arguments.
    /// </summary>
    [Serializable]
    public class DeploymentBaseException : Exception
    {
        public DeploymentBaseException()
        {
        }

        public DeploymentBaseException(string message)
            : base(message)
        {
        }

        public DeploymentBaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// new DeploymentBaseException("text") binds to the single-string constructor, since C#
        /// prefers a normal form over an expanded params call.
        /// </summary>
        public DeploymentBaseException(string format, params object[] args)
            : base(an.StringFormatter.Format(format, args))
        {
        }

        public DeploymentBaseException(Exception innerException, string format, params object[] args)
            : base(an.StringFormatter.Format(format, args), innerException)
        {
        }

        /// <summary>
        /// Used by runtime serialization to rebuild the exception from its stored state.
        /// </summary>
        protected DeploymentBaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
