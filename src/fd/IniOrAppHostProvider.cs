using System;
using System.Collections.Generic;
using System.Xml;
using acp;
using AttributeSources;
using Deployment.Session;
using fy;
using fz;
using nb;
using Providers4;

namespace fd
{
    /// <summary>
    /// An object whose path is "ini" or "apphost": "ini" reads its settings from an ini file,
    /// turned into the XML of a web server configuration section; "apphost" is that section in the
    /// web server's configuration, which a sync writes. Either way its one child is the section's
    /// element. (urlScanConfig, fcgiExtConfig)
    /// </summary>
    internal abstract class IniOrAppHostProvider : ProviderBase
    {
        private const string AppHostPath = "MACHINE/WEBROOT/APPHOST";

        private readonly string _path;
        private ConfigurationHost _host;

        protected IniOrAppHostProvider(ProviderInfo info, DeploymentContext context, string path, string invalidPathMessage)
            : base(info, context)
        {
            if (!IsIni(path) && !string.Equals(path, "apphost", StringComparison.OrdinalIgnoreCase))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(invalidPathMessage, path);
            }
            _path = path;
        }

        /// <summary>
        /// The section of the web server's configuration, as group/section.
        /// </summary>
        protected abstract string SectionName { get; }

        /// <summary>
        /// The ini file's settings as the section's element.
        /// </summary>
        protected abstract XmlElement ReadIni();

        private static bool IsIni(string path)
        {
            return string.Equals(path, "ini", StringComparison.OrdinalIgnoreCase);
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return new AttributeData("path", _path);
        }

        /// <summary>
        /// The section of the web server's configuration, as an object.
        /// </summary>
        private ElementProvider Section
        {
            get
            {
                if (_host == null)
                {
                    _host = ConfigurationHost.GetInstance(Context);
                }
                return new ElementProvider(Context, false, _host, null, _host.AdminManager.GetAdminSection(SectionName, AppHostPath));
            }
        }

        public override IEnumerable<ProviderBase> GetChildProviders()
        {
            if (IsIni(_path))
            {
                return new ProviderBase[] { new XmlAttributeSource(ReadIni(), Context, ProviderName, null) };
            }
            return new ProviderBase[] { Section };
        }

        /// <summary>
        /// The section is written anew: the one there goes first. The ini file is only read.
        /// </summary>
        public override ProviderBase AddChild(SyncItem source, int position, bool whatIf)
        {
            if (IsIni(_path))
            {
                return base.AddChild(source, position, whatIf);
            }
            if (!whatIf)
            {
                Section.Element.Clear();
            }
            return Section;
        }
    }
}
