using System;
using System.Runtime.Serialization;

namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// The error a deployment operation reports; its message can be built from a format string
    /// and arguments.
    /// </summary>
    [Serializable]
    public class DeploymentException : Exception
    {
        public DeploymentException()
        {
        }

        public DeploymentException(string message)
            : base(message)
        {
        }

        public DeploymentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public DeploymentException(string format, params object[] args)
            : base(an.StringFormatter.Format(format, args))
        {
        }

        public DeploymentException(Exception innerException, string format, params object[] args)
            : base(an.StringFormatter.Format(format, args), innerException)
        {
        }

        protected DeploymentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
