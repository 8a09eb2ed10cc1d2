using Deployment.Resources;
using DeploymentException = Microsoft.Web.Deployment.DeploymentException;

namespace et
{
    /// <summary>
    /// The errors raised while an object is written into a zip package.
    /// </summary>
    internal static class ZipErrors
    {
        /// <summary>
        /// The error for the entry name; reason names the problem, such as
        /// SourceFileTooLargeForZipFile.
        /// </summary>
        internal static DeploymentException Create(string name, string reason)
        {
            return new DeploymentException(StringResources.UnexpectedObject, name, reason);
        }
    }
}
