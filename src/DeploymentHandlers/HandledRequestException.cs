using System;

namespace DeploymentHandlers
{
    /// <summary>
    /// Marks a request's failure as already answered: the agent logs the inner exception and ends
    /// the request without answering it as an error again.
    /// </summary>
    [Serializable]
    internal class HandledRequestException : Exception
    {
        public HandledRequestException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
