using System;

namespace DeploymentHandlers
{
    /// <summary>
    /// The request's address names a site or application the caller may not reach (answered with
    /// 401).
    /// </summary>
    [Serializable]
    internal class UriFailureException : Exception
    {
        public UriFailureException(string message)
            : base(message)
        {
        }
    }
}
