using Deployment.Resources;
using DeploymentException = Microsoft.Web.Deployment.DeploymentException;

namespace SyncRules
{
    /// <summary>
    /// The errors a parameter entry raises when the objects around the one it applies to are not
    /// shaped as its kind expects (a virtual directory outside an application, a binding outside
    /// a site ...).
    /// </summary>
    internal static class SyncErrors
    {
        /// <summary>
        /// The error for the object at path; reason names what was expected, such as
        /// ExpectingParentApplication.
        /// </summary>
        internal static DeploymentException StructureError(string path, string reason)
        {
            return new DeploymentException(StringResources.UnexpectedObject, path, reason);
        }
    }
}
