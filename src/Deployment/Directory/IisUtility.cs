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
        /// The folder a web server path names ("Site A/app/sub": the physical path of the closest
        /// virtual directory, joined with the rest), read from the web server's configuration; a
        /// configuration that is not there fails with AppHostNotExist.
        /// </summary>
        internal static string ConvertMetabasePathToAppHostPath(string path, DeploymentContext context)
        {
            if (!context.Credentials.IsIisAvailable)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.AppHostNotExist);
            }
            string site;
            string virtualPath;
            IisPaths.IisPathResolver.SplitSiteAndPath(path, out site, out virtualPath);
            return IisPaths.IisPathResolver.ResolvePhysicalPath(fz.ConfigurationHost.GetInstance(context).AdminManager, site, virtualPath);
        }
    }
}
