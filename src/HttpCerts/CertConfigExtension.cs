using App.Markers;
using Deployment.Resources;
using SyncProviders;

namespace HttpCerts
{
    /// <summary>
    /// Declares the HTTP certificate config extension; it has only names and descriptions.
    /// </summary>
    [DeploymentMarker]
    internal class CertConfigExtension : SyncProviderBase
    {
        public CertConfigExtension()
            : base(true)
        {
        }

        public override string ProviderName
        {
            get { return "HttpCertConfigExtension"; }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameHttpCertConfigExtension; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionHttpCertConfigExtension; }
        }
    }
}
