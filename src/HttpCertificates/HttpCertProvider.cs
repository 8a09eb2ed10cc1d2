/*
 * Provider factory named "httpCert" that passes the provider path (options.Name) unchanged to an
 * HttpCertObject. It reports certificate permissions, a sample binding path and one
 * HttpCertSetting as its only setting.
 */
using mr;
using Permissions;
using Providers4;
using Deployment.Session;
using Deployment.Resources;
using ach;
using cl;
using sr;

namespace HttpCertificates
{
    [Provider]
    internal class HttpCertProvider : yb.ProviderBase
    {
        public const string ProviderName = "httpCert";

        public override string Name
        {
            get { return ProviderName; }
        }

        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.Certificates; }
        }

        protected override acp.ProviderBase Create(ProviderInfo options, DeploymentContext syncContext)
        {
            // The path is not checked here; it goes as-is to the created object.
            return new HttpCertObject(options, syncContext, options.Name);
        }

        public override string DisplayName
        {
            get
            {
                return StringResources.HttpCertProviderDescription;
            }
        }

        public override string SiteName
        {
            get
            {
                // Sample path in the form IP address, port and host name, separated by colons.
                return "127.0.0.1:443:HostName";
            }
        }

        public override string Description
        {
            get
            {
                return StringResources.ProviderFriendlyNameHttpCert;
            }
        }

        public override DeploymentSetting[] GetSupportedSettings()
        {
            return new DeploymentSetting[] {
                new HttpCertSetting()
            };
        }
    }
}
