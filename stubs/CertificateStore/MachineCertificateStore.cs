// Stand-in for the machine certificate stores of Windows (MY, WebHosting ...), which this machine
// lacks: Mono's X509Store keeps no private keys and tells store names apart by case. Each store is
// a folder, %WINDIR%\system32\SystemCertificates\<STORE NAME> (the name upper-cased), holding one
// file a certificate named after its thumbprint: <THUMBPRINT>.pfx (PKCS #12 with its private key,
// empty password) or <THUMBPRINT>.cer (the certificate alone).
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace CertificateStore
{
    public class MachineCertificateStore
    {
        private readonly string _folder;

        public MachineCertificateStore(string storeName)
        {
            _folder = Path.Combine(Environment.ExpandEnvironmentVariables(@"%WINDIR%\system32\SystemCertificates"), storeName.ToUpperInvariant());
        }

        /// <summary>
        /// The certificate with the thumbprint, with its private key when the store holds one;
        /// null when the store does not hold it.
        /// </summary>
        public X509Certificate2 Find(string thumbprint)
        {
            foreach (string extension in new string[] { ".pfx", ".cer" })
            {
                string file = FilePath(thumbprint, extension);
                if (File.Exists(file))
                {
                    return new X509Certificate2(File.ReadAllBytes(file), string.Empty, X509KeyStorageFlags.Exportable);
                }
            }
            return null;
        }

        public void Add(X509Certificate2 certificate)
        {
            Directory.CreateDirectory(_folder);
            Remove(certificate.Thumbprint);
            if (certificate.HasPrivateKey)
            {
                File.WriteAllBytes(FilePath(certificate.Thumbprint, ".pfx"), certificate.Export(X509ContentType.Pkcs12, string.Empty));
            }
            else
            {
                File.WriteAllBytes(FilePath(certificate.Thumbprint, ".cer"), certificate.Export(X509ContentType.Cert));
            }
        }

        public void Remove(string thumbprint)
        {
            foreach (string extension in new string[] { ".pfx", ".cer" })
            {
                if (File.Exists(FilePath(thumbprint, extension)))
                {
                    File.Delete(FilePath(thumbprint, extension));
                }
            }
        }

        private string FilePath(string thumbprint, string extension)
        {
            return Path.Combine(_folder, thumbprint.ToUpperInvariant() + extension);
        }
    }
}
