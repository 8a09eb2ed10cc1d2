/*
 * Turns a string into bytes and bytes back into a string with the key of the iisWasKey container.
 * Both methods open the provider with AcquireMachineContext and the key with AcquireUserKey in the
 * same way, which is what lets Decrypt reverse Encrypt. The nested using blocks release the key
 * handle before the provider handle.
 */
using Microsoft.Web.Deployment;

namespace CertificateProtection
{
    internal static class CertificateKeyProtector
    {
        private const string KeyContainerName = "iisWasKey";

        internal static string Decrypt(byte[] data)
        {
            using (CentralCertStoreHelper.SafeCryptProvHandle provider = CentralCertStoreHelper.SafeCryptProvHandle.AcquireMachineContext(KeyContainerName, "", 24u))
            {
                using (CentralCertStoreHelper.SafeCryptKeyHandle key = CentralCertStoreHelper.SafeCryptKeyHandle.AcquireUserKey(provider))
                {
                    return key.Decrypt(data);
                }
            }
        }

        internal static byte[] Encrypt(string value)
        {
            using (CentralCertStoreHelper.SafeCryptProvHandle provider = CentralCertStoreHelper.SafeCryptProvHandle.AcquireMachineContext(KeyContainerName, "", 24u))
            {
                using (CentralCertStoreHelper.SafeCryptKeyHandle key = CentralCertStoreHelper.SafeCryptKeyHandle.AcquireUserKey(provider))
                {
                    return key.Encrypt(value);
                }
            }
        }
    }
}
