/*
 * Registers the dirPath provider through mr.ProviderAttribute, giving its name, resource texts and
 * a fixed folder path, and creates each instance as a ProviderFilter over an hf.ProviderFolder.
 */
namespace xq
{
    /// <summary>
    /// Folder provider: the folder named by the path, with its sub-folders and files.
    /// </summary>
    [mr.ProviderAttribute]
    internal class DirPathProvider : yb.ProviderBase
    {
        public override string Name
        {
            get { return "dirPath"; }
        }

        public override string Description
        {
            get { return Deployment.Resources.StringResources.ProviderFriendlyNameDirPath; }
        }

        public override string DisplayName
        {
            get { return Deployment.Resources.StringResources.DirPathProviderDescription; }
        }

        public override string SiteName
        {
            get { return "c:\\inetpub\\wwwroot"; }
        }

        protected override acp.ProviderBase Create(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context)
        {
            // Each call builds a new filter and folder from the provider info and context given.
            return new ProviderFilter(info, context, null, info.Name, new hf.ProviderFolder(info.Name));
        }
    }
}
