using System;
using System.Runtime.Serialization;

namespace fh
{
    /// <summary>
    /// Thrown where a sync checks for cancellation and its host asked to stop.
    /// </summary>
    [Serializable]
    public class SyncCancelledException : Microsoft.Web.Deployment.DeploymentException
    {
        public SyncCancelledException()
        {
        }

        protected SyncCancelledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
