using System;
using System.Runtime.Serialization;

namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// An error with two texts: the message for the side where it happened and the one shown to
    /// the client.
    /// </summary>
    [Serializable]
    public class DeploymentClientServerException : DeploymentException
    {
        private readonly string clientMessage;

        public DeploymentClientServerException(string message, string clientMessage, Exception innerException)
            : base(message, innerException)
        {
            this.clientMessage = clientMessage;
        }

        public DeploymentClientServerException(string message, string clientFormat, params object[] clientArgs)
            : base(message)
        {
            this.clientMessage = an.StringFormatter.Format(clientFormat, clientArgs);
        }

        protected DeploymentClientServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string ClientMessage
        {
            get { return this.clientMessage; }
        }
    }
}
