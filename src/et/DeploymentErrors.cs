using Deployment.Resources;
using DeploymentException = Microsoft.Web.Deployment.DeploymentException;

namespace et
{
    /// <summary>
    /// The errors raised when a package stream or a provider's settings hold something the reader
    /// does not expect.
    /// </summary>
    internal static class DeploymentErrors
    {
        /// <summary>
        /// The error for the value found (an entry type, an object id, a path); reason names the
        /// problem, such as CannotFindParentForObject.
        /// </summary>
        internal static DeploymentException Create(object value, string reason)
        {
            return new DeploymentException(StringResources.UnexpectedObject, value, reason);
        }
    }
}
