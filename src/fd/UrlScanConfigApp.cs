using System;
using System.IO;
using System.Diagnostics;
using System.Xml;
using Deployment.Resources;
using Deployment.Session;
using Providers4;

namespace fd
{
    /// <summary>
    /// The urlScanConfig object: UrlScan's settings as the web server's request filtering. Its
    /// path "ini" reads them from urlscan.ini (%WINDIR%\system32\inetsrv\urlscan\urlscan.ini)
    /// through UrlScan.UrlScanConfig; "apphost" is the requestFiltering section.
    /// </summary>
    internal class UrlScanConfigApp : IniOrAppHostProvider
    {
        internal const string IniPath = @"%WINDIR%\system32\inetsrv\urlscan\urlscan.ini";

        public UrlScanConfigApp(ProviderInfo info, DeploymentContext context, string path)
            : base(info, context, path, StringResources.InvalidUrlScanConfigPath)
        {
        }

        public override string ProviderName
        {
            get { return UrlScan2.UrlScanProvider.UrlScanSectionName; }
        }

        protected override string SectionName
        {
            get { return "system.webServer/security/requestFiltering"; }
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
        /// The requestFiltering element of the translation.
        /// </summary>
        protected override XmlElement ReadIni()
        {
            string file = Environment.ExpandEnvironmentVariables(IniPath);
            XmlDocument document = new XmlDocument();
            document.LoadXml(new UrlScan.UrlScanConfig(file).ToXml(FilterVersion(file)));
            return (XmlElement)document.DocumentElement.FirstChild;
        }
    }
}
