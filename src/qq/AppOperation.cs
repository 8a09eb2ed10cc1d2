using System.Collections.Generic;
using App.IisVersions;
using Deployment.Session;
using IisPaths;
using Providers4;

namespace qq
{
    /// <summary>
    /// The iisApp object: a web server application with its content, keyed by its path (the
    /// site's name with the path below it). Its children lie at its own path: the application
    /// (createApp, unless SkipAppCreation is set) and the folder the path maps to, with its files.
    /// </summary>
    internal class AppOperation : acp.ProviderBase
    {
        private readonly string _path;
        private List<acp.ProviderBase> _children;
        private fy.SyncItem _sourceApplication;

        internal AppOperation(ProviderInfo info, DeploymentContext context, string path)
            : base(info, context)
        {
            _path = path;
        }

        public override string ProviderName
        {
            get { return "iisApp"; }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            return new nb.AttributeData("path", _path, pe.AttributeKind.Key);
        }

        public override IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            if (_children == null)
            {
                _children = new List<acp.ProviderBase>();
                if (!Info.Target.GetSettingValue<bool>("SkipAppCreation", false))
                {
                    _children.Add(ct.AppProviderFactory.Create(true, _path, Context, Info.Target));
                }
                _children.Add(new xq.ProviderFilter(Info, Context, null, PhysicalPath, new hf.ProviderFolder(PhysicalPath)));
            }
            foreach (acp.ProviderBase child in _children)
            {
                if (child is ct.RuleApplicationHandler)
                {
                    ((ct.RuleApplicationHandler)child).Counterpart = _sourceApplication;
                }
            }
            return _children;
        }

        /// <summary>
        /// The source's application stands for this one's, whatever its path.
        /// </summary>
        public override void PreSync(fy.SyncItem source, bool whatIf)
        {
            foreach (fy.SyncItem child in source.GetChildren())
            {
                if (child.Name == "createApp" && child.KeyAttribute != null)
                {
                    _sourceApplication = child;
                }
            }
        }

        /// <summary>
        /// The folder the path maps to: below the folder of the application or virtual directory
        /// it lies in (applicationHost.config), or of its site's root (the metabase).
        /// </summary>
        private string PhysicalPath
        {
            get
            {
                if (!IisVersionChecks.IsIis7OrNewer)
                {
                    return iw.AppPathHelper.GetApplicationFolder(_path, Context);
                }
                string site, virtualPath;
                IisPathResolver.SplitSiteAndPath(_path, out site, out virtualPath);
                return IisPathResolver.ResolvePhysicalPath(fz.ConfigurationHost.GetInstance(Context).AdminManager, site, virtualPath);
            }
        }
    }
}
