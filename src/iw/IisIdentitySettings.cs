using System.Web.Configuration;
using Deployment.Metabase;
using Deployment.Session;

namespace iw
{
    /// <summary>
    /// The accounts web server 6 and older run a path's requests as, read from the metabase (a
    /// path is a metabase key or a site name with a path below it), and the ASP.NET worker
    /// process's account of web server 5.
    /// </summary>
    internal static class IisIdentitySettings
    {
        internal static string GetAnonymousUserName(string path, DeploymentContext context)
        {
            return MetabaseHelper.GetStringValue(path, "AnonymousUserName", context, true);
        }

        internal static string GetAppPoolName(string path, DeploymentContext context)
        {
            return MetabaseHelper.GetStringValue(path, "AppPoolId", context, true);
        }

        /// <summary>
        /// The processModel's userName of machine.config: "machine" is the ASPNET account,
        /// "system" the local system.
        /// </summary>
        internal static string GetWorkerProcessIdentityName()
        {
            ProcessModelSection processModel = (ProcessModelSection)WebConfigurationManager.GetSection("system.web/processModel");
            string userName = processModel.UserName;
            if (string.Equals(userName, "machine", System.StringComparison.OrdinalIgnoreCase))
            {
                return "ASPNET";
            }
            if (string.Equals(userName, "system", System.StringComparison.OrdinalIgnoreCase))
            {
                return @"NT AUTHORITY\SYSTEM";
            }
            return userName;
        }
    }
}
