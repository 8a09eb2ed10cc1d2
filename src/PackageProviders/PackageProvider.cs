using Deployment.Resources;
using Deployment.Session;
using Providers4;

namespace PackageProviders
{
    /// <summary>
    /// Registers the provider named "package": the path names a zip package file, read back as
    /// the objects its manifest lists, or written from any source.
    /// </summary>
    [mr.ProviderAttribute]
    internal class PackageProvider : yb.ProviderBase
    {
        public override string Name
        {
            get { return ZipPackageProvider.PackageTypeName; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameZipPackage; }
        }

        public override string DisplayName
        {
            get { return StringResources.ZipPackageProviderDescription; }
        }

        public override string SiteName
        {
            get { return "c:\\package.zip"; }
        }

        protected override acp.ProviderBase Create(ProviderInfo info, DeploymentContext context)
        {
            return new ZipPackageProvider(info, context, info.Name);
        }
    }
}
