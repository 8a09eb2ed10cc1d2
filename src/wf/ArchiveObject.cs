using Archiving2;
using Deployment.Session;
using Providers4;

namespace wf
{
    /// <summary>
    /// An archive folder: a package's content as a folder. It holds what a package's zip holds,
    /// as files under the same names (archive.xml, systemInfo.xml, parameters.xml, a stored folder's
    /// and file's content under Content followed by its path, "D/Content/tmp/a" for "/tmp/a", an
    /// object's stream such as a database's script under its stored path), and each object is read
    /// and written as a package's is, so that like a package it takes any source and synced back
    /// out restores what it stored.
    /// </summary>
    internal class ArchiveObject : PackageProviders.ZipPackageProvider
    {
        public ArchiveObject(ProviderInfo info, DeploymentContext context, string path)
            : base(info, context, new DeploymentPackage(path, context.ServerName, true))
        {
        }
    }
}
