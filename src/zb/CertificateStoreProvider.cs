using System.IO;
using System.Security.Cryptography.X509Certificates;
using Access;
using Deployment.Resources;
using Deployment.Session;
using Providers4;

namespace zb
{
    /// <summary>
    /// A certificate of a machine store as a synced object (cert), its path STORE\thumbprint. Its
    /// content is the certificate with its private key (PKCS #12, empty password) when the store
    /// holds the key; adding it puts it into the destination's store, deleting takes it out. The
    /// stores are reached through CertificateStore.MachineCertificateStore.
    /// </summary>
    internal class CertificateStoreProvider : acp.ProviderBase
    {
        private readonly string _storeName;
        private readonly string _thumbprint;

        public CertificateStoreProvider(ProviderInfo info, DeploymentContext context)
            : base(info, context)
        {
            string path = info.Name ?? string.Empty;
            int separator = path.IndexOfAny(new char[] { '\\', '/' });
            _storeName = separator < 0 ? "MY" : path.Substring(0, separator);
            _thumbprint = path.Substring(separator + 1);
        }

        public override string ProviderName
        {
            get { return CertProviders.CertificateProvider.ProviderName; }
        }

        public override AccessFlags EntryFlags
        {
            get { return base.EntryFlags | AccessFlags.File | AccessFlags.HasStream; }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            return new nb.AttributeData("path", Info.Name);
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            X509Certificate2 certificate = Find();
            writer.Add(new nb.AttributeData("thumbprint", certificate.Thumbprint));
            writer.Add(new nb.AttributeData("subject", certificate.Subject));
            writer.Add(new nb.AttributeData("hasPrivateKey", certificate.HasPrivateKey.ToString()));
        }

        public override Stream GetStream()
        {
            return new MemoryStream(Read());
        }

        public override void Add(fy.SyncItem source, bool whatIf)
        {
            using (Stream stream = source.GetStream())
            using (MemoryStream content = new MemoryStream())
            {
                stream.CopyTo(content);
                X509Certificate2 certificate = new X509Certificate2(content.ToArray(), string.Empty, X509KeyStorageFlags.Exportable);
                if (!whatIf)
                {
                    Store.Add(certificate.Thumbprint, content.ToArray());
                }
            }
        }

        public override void Delete(bool whatIf)
        {
            if (!whatIf)
            {
                Store.Remove(_thumbprint);
            }
        }

        /// <summary>
        /// The certificate the path names, with its private key when the store holds one.
        /// </summary>
        private X509Certificate2 Find()
        {
            return new X509Certificate2(Read(), string.Empty, X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// The stored file of the certificate the path names, as it is; one the store does not
        /// hold is an error.
        /// </summary>
        private byte[] Read()
        {
            byte[] content = Store.Read(_thumbprint);
            if (content == null)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.CertificateNotFound, _thumbprint, _storeName);
            }
            return content;
        }

        private CertificateStore.MachineCertificateStore Store
        {
            get { return new CertificateStore.MachineCertificateStore(_storeName); }
        }
    }
}
