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
        /// The stored file of the certificate with the thumbprint as it is; null when the store
        /// does not hold it.
        /// </summary>
        public byte[] Read(string thumbprint)
        {
            foreach (string extension in new string[] { ".pfx", ".cer" })
            {
                string file = FilePath(thumbprint, extension);
                if (File.Exists(file))
                {
                    return File.ReadAllBytes(file);
                }
            }
            return null;
        }

        /// <summary>
        /// Stores the content (PKCS #12 or the certificate alone) as it is: Mono's PKCS #12 export
        /// writes some keys in a form that Mono cannot read back.
        /// </summary>
        public void Add(string thumbprint, byte[] content)
        {
            Directory.CreateDirectory(_folder);
            Remove(thumbprint);
            File.WriteAllBytes(FilePath(thumbprint, X509Certificate2.GetCertContentType(content) == X509ContentType.Pkcs12 ? ".pfx" : ".cer"), content);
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
