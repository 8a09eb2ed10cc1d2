namespace pt
{
    /// <summary>
    /// The access rules a package file is given when it is written.
    /// </summary>
    internal sealed class PackageFileSecurity : Deployment.Security.SecurityDescriptorBase
    {
        public PackageFileSecurity() : base(false)
        {
        }
    }
}
