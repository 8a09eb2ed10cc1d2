namespace Deployment.Settings2
{
    /// <summary>
    /// Encrypts and decrypts the attributes of a package's manifest that are marked Encrypted,
    /// each by the path of its element and its name. The plain provider, made when no password
    /// is given, keeps the values as they are.
    /// </summary>
    internal class EncryptionProvider
    {
        internal static EncryptionProvider Create(string endpoint)
        {
            return new EncryptionProvider();
        }

        public virtual string Encrypt(string infoPath, string name, string value)
        {
            return value;
        }

        public virtual string Decrypt(string infoPath, string name, string value)
        {
            return value;
        }
    }
}
