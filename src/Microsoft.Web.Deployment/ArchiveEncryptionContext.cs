namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// The encryption of a package's secrets: the methods a manifest may name, and the provider
    /// that encrypts with one of them.
    /// </summary>
    internal static class ArchiveEncryptionContext
    {
        public enum EncryptionMethod
        {
            Default = 0,
        }

        internal class MultipleEncryptionContext : global::Deployment.Settings2.EncryptionProvider
        {
            public EncryptionMethod EncryptionAlgorithm { get; set; }
        }
    }
}
