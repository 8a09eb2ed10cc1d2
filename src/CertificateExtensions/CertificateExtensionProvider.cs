/*
 * Extension provider that takes each sync item naming a certificate and yields one certificate
 * store child provider for it. Items missing either attribute, or with an empty hash, yield
 * nothing.
 */
using System.Collections.Generic;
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
        public CertificateExtensionProvider() : base(true) {}

        /// <summary>
        /// An object that names a certificate (its certificateHash and certificateStoreName, as an
        /// SSL binding does) brings that certificate along.
        /// </summary>
        public override IEnumerable<acp.ProviderBase> GetChildProviders(fy.SyncItem item, up.ProviderOptions options)
        {
            ml.ConfigAttribute hash, store;
            // Both attributes must be present, but only the hash is tested for emptiness. An empty
            // store name still passes and yields a path that begins with "\".
            if (item.Attributes.TryGetValue("certificateHash", out hash) && item.Attributes.TryGetValue("certificateStoreName", out store)
                && !string.IsNullOrEmpty(hash.GetValue<string>()))
            {
                Deployment.Settings.ProviderSettings settings = new Deployment.Settings.ProviderSettings(CertProviders.CertificateProvider.ProviderName);
                // Example: store "My" and hash "AB12" give the path "My\AB12".
                settings.Path = store.GetValue<string>() + "\\" + hash.GetValue<string>();
                // The method is an iterator, so this provider is created only when the caller
                // enumerates the result.
                yield return new zb.CertificateStoreProvider(new Providers4.ProviderInfo(settings), item.Context);
            }
        }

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
