/*
 * Registers the contentPath provider through mr.ProviderAttribute and builds it exactly as
 * DirPathProvider builds dirPath, from a ProviderFilter over an hf.ProviderFolder.
 */
namespace xq
{
    /// <summary>
    /// Content provider. A plain folder path is synced as that folder, like dirPath.
    /// </summary>
    [mr.ProviderAttribute]
    internal class ContentPathProvider : yb.ProviderBase
    {
        public override string Name
        {
            get { return "contentPath"; }
        }

        public override string Description
        {
            get { return Deployment.Resources.StringResources.ProviderFriendlyNameContentPath; }
        }

        public override string DisplayName
        {
            get { return Deployment.Resources.StringResources.ContentPathProviderDescription; }
        }

        public override string SiteName
        {
            // A fixed folder path, the same one dirPath returns.
            get { return "c:\\inetpub\\wwwroot"; }
        }

        protected override acp.ProviderBase Create(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context)
        {
            // info.Name is passed both to the filter and to the hf.ProviderFolder given to it; the
            // third argument is null.
            return new ProviderFilter(info, context, null, info.Name, new hf.ProviderFolder(info.Name));
        }
    }
}
