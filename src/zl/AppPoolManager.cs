using System;
using System.Security.Principal;
using Deployment.Session;
using fz;
using IisPaths;
using Interop.MetadataAccess;

namespace zl
{
    /// <summary>
    /// The application pool of a web server path ("Site/app/sub"), over the web server's
    /// configuration: the pool of the closest application of the site (the site's application
    /// defaults where it names none), the account that pool runs as, and the anonymous user
    /// configured at the path.
    /// </summary>
    internal class AppPoolManager
    {
        private const string AppHostPath = "MACHINE/WEBROOT/APPHOST";
        private readonly aac.aok _appHost;
        private readonly string _path;
        private readonly string _poolName;

        private AppPoolManager(aac.aok appHost, string path, string poolName)
        {
            _appHost = appHost;
            _path = path;
            _poolName = poolName;
        }

        /// <summary>
        /// The manager of the path; an unknown site is an error (UnknownSiteName). The manager
        /// only reads, whether or not readOnly is asked for.
        /// </summary>
        internal static AppPoolManager Create(string path, DeploymentContext context, bool readOnly)
        {
            aac.aok appHost = ConfigurationHost.GetInstance(context).AdminManager;
            string site;
            string virtualPath;
            IisPathResolver.SplitSiteAndPath(path, out site, out virtualPath);
            ConfigurationElement2 application = IisPathResolver.FindBestMatchingChild(IisPathResolver.GetSiteElement(appHost, site), virtualPath);
            string poolName;
            if (application == null || !IisPathResolver.TryGetPropertyValue(application, "applicationPool", out poolName) || string.IsNullOrEmpty(poolName))
            {
                poolName = IisPathResolver.GetApplicationPoolName(appHost);
            }
            return new AppPoolManager(appHost, path.Trim('/'), poolName);
        }

        /// <summary>
        /// The userName of anonymous authentication at the path; empty when requests run as the
        /// application's own identity.
        /// </summary>
        internal string AnonymousUserName
        {
            get
            {
                ConfigurationElement2 section = _appHost.GetAdminSection("system.webServer/security/authentication/anonymousAuthentication", AppHostPath + "/" + _path);
                return IisPathResolver.GetPropertyValue(section, "userName");
            }
        }

        /// <summary>
        /// The account the pool runs as: its processModel's identityType (and userName for a
        /// specific user).
        /// </summary>
        internal IdentityReference GetClosestApplicationIdentity()
        {
            ConfigurationElement2 processModel = IisPathResolver.GetAppPoolElement(_appHost, _poolName).GetElementByName("processModel");
            va.AppPoolIdentityType identityType = (va.AppPoolIdentityType)Enum.Parse(typeof(va.AppPoolIdentityType), IisPathResolver.GetPropertyValue(processModel, "identityType"), true);
            return df.IdentityResolver.GetAppPoolIdentity(identityType, IisPathResolver.GetPropertyValue(processModel, "userName"), "/LM/W3SVC/APPPOOLS/" + _poolName);
        }
    }
}
