using Deployment.Resources;
using Deployment.Session;

namespace Deployment.Directory
{
    /// <summary>
    /// Turns a web server path (a site, or a site and an application path) into the folder it
    /// names.
    /// </summary>
    internal static class IisUtility
    {
        /// <summary>
        /// The folder a web server path names, read from the web server's configuration. No web
        /// server configuration is reachable here, so this fails as a missing one does.
        /// </summary>
        internal static string ConvertMetabasePathToAppHostPath(string path, DeploymentContext context)
        {
            throw new Microsoft.Web.Deployment.DeploymentException(StringResources.AppHostNotExist);
        }
    }
}
