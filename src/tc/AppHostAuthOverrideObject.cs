using Deployment.Session;
using Interop.MetadataAccess;
using Providers4;
using qs;

namespace tc
{
    /// <summary>
    /// The appHostAuthOverride object: an authentication section of applicationHost.config at a
    /// site or application (system.webServer/security/authentication/&lt;section&gt; in the
    /// location of that path), keyed by the path. As a destination it reports the section and
    /// what it does to it, and, added or updated, writes that: the location's overrideMode
    /// (Allow, Deny), or the section's enabled="false" (Disable). Without a path (the source)
    /// it reports nothing else.
    /// </summary>
    internal class AppHostAuthOverrideObject : acp.ProviderBase
    {
        private const string AuthenticationPath = "system.webServer/security/authentication/";
        private readonly string _path;
        private readonly string _section;
        private readonly SectionType _type;

        internal AppHostAuthOverrideObject(ProviderInfo info, DeploymentContext context, string path, string section, SectionType type)
            : base(info, context)
        {
            _path = path;
            _section = section;
            _type = type;
        }

        public override string ProviderName
        {
            get { return "appHostAuthOverride"; }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            return new nb.AttributeData("path", _path, pe.AttributeKind.Key);
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            if (!string.IsNullOrEmpty(_path))
            {
                writer.Add(new nb.AttributeData("section", _section));
                writer.Add(new nb.AttributeData("type", _type.ToString()));
            }
        }

        public override void Add(fy.SyncItem source, bool whatIf)
        {
            if (string.IsNullOrEmpty(_path) || whatIf)
            {
                return;
            }
            fz.ConfigurationHost host = fz.ConfigurationHost.GetInstance(Context);
            string site, virtualPath;
            IisPaths.IisPathResolver.SplitSiteAndPath(_path, out site, out virtualPath);
            IisPaths.IisPathResolver.GetSiteElement(host.AdminManager, site);
            ConfigurationElement2 section = host.AdminManager.GetAdminSection(AuthenticationPath + _section, AppHostAdmin.AdminManager.AppHostPath + "/" + _path);
            if (_type == SectionType.Disable)
            {
                section.GetPropertyByName("enabled").Value = false;
            }
            else
            {
                section.SetMetadata("overrideMode", _type.ToString());
            }
            Context.ConnectionState.Add(host);
        }
    }
}
