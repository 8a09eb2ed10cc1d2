namespace DeploymentErrors3
{
    using System;
    using System.Collections;  //IDictionary
    using System.Runtime.Serialization;   // SerializationInfo, ISerializable
    using Microsoft.Web.Deployment;

    /// <summary>
    /// Every public constructor wraps the cause in a DeploymentClientServerException that carries
    /// the same message.
    /// </summary>
    [Serializable]
    public class DeploymentWrapperException : Exception
    {
        private string messageId;

        /// <summary>
        /// Constructor :
        /// </summary>
        protected DeploymentWrapperException(SerializationInfo info, StreamingContext context) :base(info, context)
        {
        }

        public DeploymentWrapperException() :
            this(String.Empty)
        {
        }

        /// <summary>
        /// With no inner exception given, a DeploymentException with the same message becomes the
        /// inner cause.
        /// </summary>
        public DeploymentWrapperException(string message) :
            this(message, new DeploymentException(message))
        {
        }

        public DeploymentWrapperException(Exception innerException, string format, params object[] args) :
            this(an.StringFormatter.Format(format, args), innerException)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public DeploymentWrapperException(string message, Exception innerException) :base(message, new DeploymentClientServerException(message, message, innerException))
        {

        }

        // Constructor used to create loc exceptions. 
        //
        // format contains the format for the error message
        // args contains the data for the error message
        internal DeploymentWrapperException(string messageId, Exception innerException, string format, params object[] args) :
            this(an.StringFormatter.Format(format, args), innerException)
        {
            this.messageId = messageId;
        }

        // Returns the message id for the exception.
        internal string Detail
        {
            get { return messageId; }
        }
    }
}
