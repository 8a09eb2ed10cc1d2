using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using acp;
using AttributeSources;
using Deployment.Resources;
using Deployment.Session;
using fy;
using fz;
using nb;
using Providers4;

namespace fd
{
    /// <summary>
    /// The urlScanConfig object: UrlScan's settings as the web server's request filtering. Its
    /// path "ini" reads them from urlscan.ini (%WINDIR%\system32\inetsrv\urlscan\urlscan.ini)
    /// through UrlScan.UrlScanConfig; "apphost" is the requestFiltering section of the web
    /// server's configuration, which a sync writes. Either way its one child is the
    /// requestFiltering element.
    /// </summary>
    internal class UrlScanConfigApp : ProviderBase
    {
        internal const string IniPath = @"%WINDIR%\system32\inetsrv\urlscan\urlscan.ini";
        internal const string SectionName = "system.webServer/security/requestFiltering";
        private const string AppHostPath = "MACHINE/WEBROOT/APPHOST";

        private readonly string _path;
        private ConfigurationHost _host;

        public UrlScanConfigApp(ProviderInfo info, DeploymentContext context, string path)
            : base(info, context)
        {
            if (!IsIni(path) && !string.Equals(path, "apphost", StringComparison.OrdinalIgnoreCase))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.InvalidUrlScanConfigPath, path);
            }
            _path = path;
        }

        private static bool IsIni(string path)
        {
            return string.Equals(path, "ini", StringComparison.OrdinalIgnoreCase);
        }

        public override string ProviderName
        {
            get { return UrlScan2.UrlScanProvider.UrlScanSectionName; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return new AttributeData("path", _path);
        }

        /// <summary>
        /// The version of the UrlScan filter the ini file is for: the file version of urlscan.dll
        /// beside it, or where there is none 3.1, whose format the translation covers in full.
        /// </summary>
        private static Version FilterVersion(string iniFile)
        {
            string filter = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(iniFile), "urlscan.dll");
            if (File.Exists(filter))
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(filter);
                return new Version(info.FileMajorPart, info.FileMinorPart);
            }
            return new Version(3, 1);
        }

        /// <summary>
        /// The requestFiltering section of the web server's configuration, as an object.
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
                document.LoadXml(new UrlScan.UrlScanConfig(file).ToXml(FilterVersion(file)));
                XmlElement requestFiltering = (XmlElement)document.DocumentElement.FirstChild;
                return new ProviderBase[] { new XmlAttributeSource(requestFiltering, Context, ProviderName, null) };
            }
            return new ProviderBase[] { Section };
        }

        /// <summary>
        /// The requestFiltering section is written anew: the one there goes first. The ini file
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
