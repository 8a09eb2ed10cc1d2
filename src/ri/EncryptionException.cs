using System;
using Keys;

namespace ri
{
    /// <summary>
    /// A secret that cannot be encrypted or decrypted, or a setting a protected value needs.
    /// </summary>
    public class EncryptionException : zg.DeployException
    {
        public EncryptionException(KeyCode code, string message, string detail)
            : base(code, message, detail)
        {
        }

        public EncryptionException(Exception innerException, KeyCode code, string message, string detail)
            : base(innerException, code, message, detail)
        {
        }
    }
}
