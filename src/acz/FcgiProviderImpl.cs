using System;
using System.Xml;
using Deployment.Resources;
using Deployment.Session;
using Providers4;

namespace acz
{
    /// <summary>
    /// The fcgiExtConfig object: the FastCGI applications. Its path "ini" reads them from the
    /// FastCGI extension's fcgiext.ini (%WINDIR%\system32\inetsrv\fcgiext.ini) through
    /// FcgiExtConfig; "apphost" is the fastCgi section.
    /// </summary>
    internal class FcgiProviderImpl : fd.IniOrAppHostProvider
    {
        internal const string IniPath = @"%WINDIR%\system32\inetsrv\fcgiext.ini";

        public FcgiProviderImpl(ProviderInfo info, DeploymentContext context, string path)
            : base(info, context, path, StringResources.InvalidFcgiExtConfigPath)
        {
        }

        public override string ProviderName
        {
            get { return FastCgi.FastCgiProvider.DefaultName; }
        }

        protected override string SectionName
        {
            get { return "system.webServer/fastCgi"; }
        }

        protected override XmlElement ReadIni()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(new FcgiExtConfig(Environment.ExpandEnvironmentVariables(IniPath)).ToXml());
            return document.DocumentElement;
        }
    }
}
