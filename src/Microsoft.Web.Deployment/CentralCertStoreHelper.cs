using System;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// The key container the central certificate store's secrets are encrypted with: a machine
    /// key container of the RSA provider (Mono's machine key store off Windows), opened by its
    /// name, and its key pair encrypting and decrypting strings.
    /// </summary>
    internal static class CentralCertStoreHelper
    {
        internal sealed class SafeCryptProvHandle : IDisposable
        {
            private RSACryptoServiceProvider _provider;

            private SafeCryptProvHandle(RSACryptoServiceProvider provider)
            {
                _provider = provider;
            }

            internal RSACryptoServiceProvider Provider
            {
                get { return _provider; }
            }

            /// <summary>
            /// Opens the named machine key container of the given provider type (its key pair is
            /// made when the container has none).
            /// </summary>
            internal static SafeCryptProvHandle AcquireMachineContext(string containerName, string providerName, uint providerType)
            {
                CspParameters parameters = new CspParameters((int)providerType, string.IsNullOrEmpty(providerName) ? null : providerName, containerName);
                parameters.Flags = CspProviderFlags.UseMachineKeyStore;
                RSACryptoServiceProvider provider = new RSACryptoServiceProvider(parameters);
                provider.PersistKeyInCsp = true;
                return new SafeCryptProvHandle(provider);
            }

            public void Dispose()
            {
                if (_provider != null)
                {
                    _provider.Clear();
                    _provider = null;
                }
            }
        }

        internal sealed class SafeCryptKeyHandle : IDisposable
        {
            private RSACryptoServiceProvider _key;

            private SafeCryptKeyHandle(RSACryptoServiceProvider key)
            {
                _key = key;
            }

            /// <summary>
            /// The container's exchange key pair.
            /// </summary>
            internal static SafeCryptKeyHandle AcquireUserKey(SafeCryptProvHandle provider)
            {
                return new SafeCryptKeyHandle(provider.Provider);
            }

            internal byte[] Encrypt(string value)
            {
                return _key.Encrypt(Encoding.Unicode.GetBytes(value), false);
            }

            internal string Decrypt(byte[] data)
            {
                return Encoding.Unicode.GetString(_key.Decrypt(data, false));
            }

            public void Dispose()
            {
                _key = null;
            }
        }
    }
}
