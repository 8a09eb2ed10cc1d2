/*
 * Serializable deployment error whose constructors forward to xe.DeploymentBaseException. Two of
 * the overloads build the message from a format string and arguments.
 */
using System;
using System.Runtime.Serialization;

namespace DeploymentErrors
{
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "Not all standard constructors defined")]
    [Serializable]
    public class DeploymentFailureException : xe.DeploymentBaseException
    {
        #region ctors
        public DeploymentFailureException() { }

        public DeploymentFailureException(string message) : base(message) {}

        /// <summary>
        /// Needed so a serialized instance can be rebuilt; restoring the state is left to the base
        /// class.
        /// </summary>
        protected DeploymentFailureException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public DeploymentFailureException(string message, System.Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Formats the message through StringFormatter before passing it on, and keeps
        /// innerException as the cause.
        /// </summary>
        public DeploymentFailureException(System.Exception innerException, string format, params object[] args)
            : base(an.StringFormatter.Format(format, args), innerException) { }

        public DeploymentFailureException(string format, params object[] args)
            : base(an.StringFormatter.Format(format, args)) { }
        #endregion
    }
}
