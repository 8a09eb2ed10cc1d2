using System;
using System.Runtime.Serialization;

namespace um
{
    /// <summary>
    /// The content of an object could not be read while it was written into a package stream; the
    /// stream already tells the reader, which may ask for the object again.
    /// </summary>
    [Serializable]
    internal class RemoteContentException : Microsoft.Web.Deployment.DeploymentException
    {
        public RemoteContentException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }

        protected RemoteContentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
