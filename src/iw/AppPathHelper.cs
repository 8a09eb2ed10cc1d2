using System;
using Deployment.Session;

namespace iw
{
    /// <summary>
    /// Path helpers of the metabase's applications.
    /// </summary>
    internal static class AppPathHelper
    {
        /// <summary>
        /// The parts of a path between its slashes: "/LM/W3SVC/1/ROOT" gives LM, W3SVC, 1, ROOT.
        /// </summary>
        internal static string[] SplitPath(string path)
        {
            return path.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The folder of an application path ("Default Web Site/app"): the site root's Path with
        /// the path below the site joined to it.
        /// </summary>
        internal static string GetApplicationFolder(string applicationPath, DeploymentContext context)
        {
            string[] parts = SplitPath(applicationPath);
            string rootPath;
            if (parts.Length == 0 || !uj.MetaKeyProvider.TryResolveSitePath(parts[0], context, null, out rootPath))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.UnknownSiteName, applicationPath);
            }
            foreach (App.Attributes.SyncAttribute property in new uj.MetaKeyProvider(context, null, rootPath, true).GetAttributes(true))
            {
                if (property.Name.Equals("Path", StringComparison.OrdinalIgnoreCase))
                {
                    return Paths2.PathHelper.CombineWindowsPath(property.Value.ToString(), string.Join("/", parts, 1, parts.Length - 1));
                }
            }
            throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.UnknownSiteName, applicationPath);
        }
    }
}
