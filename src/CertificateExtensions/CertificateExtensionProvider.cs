using App.Markers;
using Deployment.Resources;
using SyncProviders;

namespace CertificateExtensions
{
    /// <summary>
    /// Extension provider for certificates.
    /// </summary>
    [DeploymentMarker]
    internal class CertificateExtensionProvider : SyncProviderBase
    {
        /// <summary>
        /// Extension provider that shows certificates in the user interface under a fixed provider
        /// name.
        /// </summary>
        public CertificateExtensionProvider() : base(true) {}

        public override string ProviderName
        {
            get
            {
                return "CertificateExtension";
            }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameCertificateExtension; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionCertificateExtension; }
        }
    }

}
