using System;
using System.Collections.Generic;
using System.Xml;
using acp;
using AttributeSources;
using Deployment.Resources;
using Deployment.Session;
using fy;
using fz;
using nb;
using Providers4;

namespace acz
{
    /// <summary>
    /// The fcgiExtConfig object: the FastCGI applications. Its path "ini" reads them from the
    /// FastCGI extension's fcgiext.ini (%WINDIR%\system32\inetsrv\fcgiext.ini) through
    /// FcgiExtConfig; "apphost" is the fastCgi section of the web server's configuration, which a
    /// sync writes. Either way its one child is the fastCgi element.
    /// </summary>
    internal class FcgiProviderImpl : ProviderBase
    {
        internal const string IniPath = @"%WINDIR%\system32\inetsrv\fcgiext.ini";
        internal const string SectionName = "system.webServer/fastCgi";
        private const string AppHostPath = "MACHINE/WEBROOT/APPHOST";

        private readonly string _path;
        private ConfigurationHost _host;

        public FcgiProviderImpl(ProviderInfo info, DeploymentContext context, string path)
            : base(info, context)
        {
            if (!IsIni(path) && !string.Equals(path, "apphost", StringComparison.OrdinalIgnoreCase))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.InvalidFcgiExtConfigPath, path);
            }
            _path = path;
        }

        private static bool IsIni(string path)
        {
            return string.Equals(path, "ini", StringComparison.OrdinalIgnoreCase);
        }

        public override string ProviderName
        {
            get { return FastCgi.FastCgiProvider.DefaultName; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return new AttributeData("path", _path);
        }

        /// <summary>
        /// The fastCgi section of the web server's configuration, as an object.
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
                string file = Environment.ExpandEnvironmentVariables(IniPath);
                XmlDocument document = new XmlDocument();
                document.LoadXml(new FcgiExtConfig(file).ToXml());
                return new ProviderBase[] { new XmlAttributeSource(document.DocumentElement, Context, ProviderName, null) };
            }
            return new ProviderBase[] { Section };
        }

        /// <summary>
        /// The fastCgi section is written anew: the one there goes first. The ini file
        /// is only read.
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
