using System.Collections.Generic;
using Deployment.Session;
using fz;
using IisPaths;

namespace zl
{
    /// <summary>
    /// An application's path resolved over the web server's configuration that the context
    /// names (the part of the application manager that the parameter store uses).
    /// </summary>
    internal partial class AppPoolManager
    {
        /// <summary>
        /// "Site/app" with the physical path of its virtual directory, variables such as
        /// %IIS_SITES_HOME% left for the caller to expand.
        /// </summary>
        internal static KeyValuePair<string, string> ReplaceVariables(string applicationPath, DeploymentContext context)
        {
            string siteName;
            string virtualPath;
            IisPathResolver.SplitSiteAndPath(applicationPath, out siteName, out virtualPath);
            string physicalPath = IisPathResolver.ResolvePhysicalPath(ConfigurationHost.GetInstance(context).AdminManager, siteName, virtualPath);
            return new KeyValuePair<string, string>(applicationPath, physicalPath);
        }
    }
}
