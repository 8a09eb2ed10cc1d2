using System;
using System.Security.Principal;
using ComMetadata;
using Deployment.Resources;
using Deployment.Session;
using Elements2;
using Interop.MetadataAccess;
using IisPaths;

namespace zl
{
    /// <summary>
    /// The application pools and applications of the web server's configuration
    /// (applicationHost.config through fz.ConfigurationHost), seen from one path: an application
    /// path, the site's name with the path below it ("Site A/app"), or, for the pool's own
    /// properties, a pool name. The running pools are the worker processes' stand-in
    /// (WorkerProcesses.PoolStateStore, a file beside applicationHost.config).
    /// </summary>
    internal partial class AppPoolManager : IDisposable
    {
        private readonly string _machineName;
        private readonly fz.ConfigurationHost _host;
        private DeploymentContext _context;
        private string _path;
        private string _siteName;
        private string _virtualPath;

        internal AppPoolManager(string machineName, fz.ConfigurationHost host)
        {
            _machineName = machineName;
            _host = host;
        }

        private static AppPoolManager Open(string path, DeploymentContext context)
        {
            AppPoolManager manager = new AppPoolManager(Environment.MachineName, fz.ConfigurationHost.GetInstance(context));
            manager._context = context;
            manager._path = path;
            return manager;
        }

        internal static AppPoolManager Get(string path, DeploymentContext context, bool readOnly)
        {
            return Open(path, context);
        }

        /// <summary>
        /// The manager of the path for setAcl; an unknown site is an error (UnknownSiteName).
        /// </summary>
        internal static AppPoolManager Create(string path, DeploymentContext context, bool readOnly)
        {
            AppPoolManager manager = Open(path.Trim('/'), context);
            manager.ClosestApplicationPoolName.ToString();
            return manager;
        }

        /// <summary>
        /// The userName of anonymous authentication at the path; empty when requests run as the
        /// application's own identity.
        /// </summary>
        internal string AnonymousUserName
        {
            get
            {
                ConfigurationElement2 section = AdminManager.GetAdminSection("system.webServer/security/authentication/anonymousAuthentication", "MACHINE/WEBROOT/APPHOST/" + _path);
                return IisPathResolver.GetPropertyValue(section, "userName");
            }
        }

        /// <summary>
        /// The account the pool runs as: its processModel's identityType (and userName for a
        /// specific user).
        /// </summary>
        internal IdentityReference GetClosestApplicationIdentity()
        {
            ConfigurationElement2 processModel = AppPool.GetElementByName("processModel");
            va.AppPoolIdentityType identityType = (va.AppPoolIdentityType)Enum.Parse(typeof(va.AppPoolIdentityType), IisPathResolver.GetPropertyValue(processModel, "identityType"), true);
            return df.IdentityResolver.GetAppPoolIdentity(identityType, IisPathResolver.GetPropertyValue(processModel, "userName"), "/LM/W3SVC/APPPOOLS/" + ClosestApplicationPoolName);
        }

        internal static AppPoolManager OpenForApplication(string appPath, DeploymentContext context)
        {
            return Open(appPath, context);
        }

        internal static AppPoolManager OpenForPath(string path, DeploymentContext context, bool readOnly)
        {
            return Open(path, context);
        }

        internal static AppPoolManager GetConfigurationMap(string appPath, DeploymentContext context)
        {
            return Open(appPath, context);
        }

        private aac.IAdminManager AdminManager
        {
            get { return _host.AdminManager; }
        }

        /// <summary>
        /// The site's name: the path's first part.
        /// </summary>
        internal string RootPath
        {
            get
            {
                SplitPath();
                return _siteName;
            }
        }

        /// <summary>
        /// The application's path below its site ("/app"; "/" for the site's root application).
        /// </summary>
        internal string LastSegment
        {
            get
            {
                SplitPath();
                return _virtualPath;
            }
        }

        /// <summary>
        /// The application's full path, site and path below it ("Site A/app").
        /// </summary>
        internal string ParentPath
        {
            get { return LastSegment == "/" ? RootPath : RootPath + LastSegment; }
        }

        private void SplitPath()
        {
            if (_siteName == null)
            {
                IisPathResolver.SplitSiteAndPath(_path, out _siteName, out _virtualPath);
            }
        }

        /// <summary>
        /// The site's application the path lies in: the one whose path is the longest that starts
        /// the path.
        /// </summary>
        private ConfigurationElement2 ClosestApplication
        {
            get { return IisPathResolver.FindBestMatchingChild(IisPathResolver.GetSiteElement(AdminManager, RootPath), LastSegment); }
        }

        /// <summary>
        /// True when the path is an application itself, false when it lies in one.
        /// </summary>
        internal bool NameIsSimple
        {
            get { return string.Equals(IisPathResolver.GetPath(ClosestApplication), LastSegment, StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// The pool of the closest application: its applicationPool, else the sites' default.
        /// </summary>
        internal string ClosestApplicationPoolName
        {
            get
            {
                string poolName;
                if (IisPathResolver.TryGetPropertyValue(ClosestApplication, "applicationPool", out poolName) && !string.IsNullOrEmpty(poolName))
                {
                    return poolName;
                }
                return IisPathResolver.GetApplicationPoolName(AdminManager);
            }
        }

        /// <summary>
        /// The name of the pool that runs the application, which must be a pool of the
        /// configuration.
        /// </summary>
        internal string mgn
        {
            get { return IisPathResolver.GetPropertyValue(AppPool, "name"); }
        }

        private ConfigurationElement2 AppPool
        {
            get { return IisPathResolver.GetAppPoolElement(AdminManager, ClosestApplicationPoolName); }
        }

        internal string GetClosestApplicationPoolProperty(string propertyName)
        {
            return IisPathResolver.GetPropertyValue(AppPool, propertyName);
        }

        /// <summary>
        /// The physical path of the closest application's virtual directory for the path, with
        /// that application's path and the directory's path below it ("/" for its root).
        /// </summary>
        internal string GetClosestApplicationPhysicalPath(out string applicationPath, out string virtualDirectoryPath)
        {
            return IisPathResolver.ResolveSiteAndPath(AdminManager, RootPath, LastSegment, out applicationPath, out virtualDirectoryPath);
        }

        /// <summary>
        /// Adds the application at the path, run by the pool of the application it lies in, its
        /// root folder the one that path maps to now.
        /// </summary>
        internal virtual void CreateApplication()
        {
            string poolName = ClosestApplicationPoolName;
            string physicalPath = IisPathResolver.ResolvePhysicalPath(AdminManager, RootPath, LastSegment);
            IElementCollection applications = IisPathResolver.GetSiteElement(AdminManager, RootPath).OwnerNode;
            ConfigurationElement2 application = applications.CreateNewElement("application");
            application.GetPropertyByName("path").Value = LastSegment;
            application.GetPropertyByName("applicationPool").Value = poolName;
            ConfigurationElement2 directory = application.OwnerNode.CreateNewElement("virtualDirectory");
            directory.GetPropertyByName("path").Value = "/";
            directory.GetPropertyByName("physicalPath").Value = physicalPath;
            application.OwnerNode.AddElement(directory, -1);
            applications.AddElement(application, -1);
        }

        internal virtual void DeleteApplication()
        {
            IElementCollection applications = IisPathResolver.GetSiteElement(AdminManager, RootPath).OwnerNode;
            for (int i = 0; i < applications.Count; i++)
            {
                if (string.Equals(IisPathResolver.GetPath(applications[i]), LastSegment, StringComparison.OrdinalIgnoreCase))
                {
                    applications.DeleteElement(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Sets a property of the pool the path names.
        /// </summary>
        public virtual void SetAppPoolProperty(string propertyName, string value)
        {
            IisPathResolver.GetAppPoolElement(AdminManager, _path).GetPropertyByName(propertyName).Value = value;
        }

        private WorkerProcesses.PoolStateStore RunningPools
        {
            get { return new WorkerProcesses.PoolStateStore(_context.Credentials.ApplicationHostConfigPath); }
        }

        /// <summary>
        /// The pool's run state (appPoolState: Started or Stopped) and its worker processes (one
        /// while it is started).
        /// </summary>
        internal void GetAppPoolInfo(aab.AttributeWriter writer)
        {
            bool started = RunningPools.IsStarted(mgn);
            writer.Add(new nb.AttributeData("appPoolState", started ? "Started" : "Stopped", pe.AttributeKind.DoNotDelete));
            writer.Add(new nb.AttributeData("workerProcesses", started ? 1 : 0, pe.AttributeKind.DoNotDelete));
        }

        /// <summary>
        /// Recycles the pool; a stopped pool cannot be recycled.
        /// </summary>
        internal virtual void RecycleAppPool(Shapes.Shape mode, int timeoutMilliseconds)
        {
            string poolName = mgn;
            try
            {
                RunningPools.Recycle(poolName);
            }
            catch (InvalidOperationException)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.AppPoolRecycleActionFailedToComplete, poolName);
            }
        }

        public void Dispose()
        {
        }
    }
}
