using System;

namespace DeploymentHandlers
{
    /// <summary>
    /// The request must be authenticated before the agent serves it (answered with 401).
    /// </summary>
    [Serializable]
    internal class SyncRequiredException : Exception
    {
        public SyncRequiredException(string message)
            : base(message)
        {
        }
    }
}
