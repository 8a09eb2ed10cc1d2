namespace FileSyncProviders
{
    /// <summary>
    /// File provider: the one file named by the path.
    /// </summary>
    [mr.ProviderAttribute]
    internal class FilePathProvider : yb.ProviderBase
    {
        public override string Name
        {
            get { return "filePath"; }
        }

        public override string Description
        {
            get { return Deployment.Resources.StringResources.ProviderFriendlyNameFilePath; }
        }

        public override string DisplayName
        {
            get { return Deployment.Resources.StringResources.FilePathProviderDescription; }
        }

        public override string SiteName
        {
            get { return "c:\\inetpub\\wwwroot\\default.htm"; }
        }

        protected override acp.ProviderBase Create(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context)
        {
            return new FileAttributeSource(info, context, null, info.Name);
        }
    }
}
