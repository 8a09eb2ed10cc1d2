namespace Deployment.AppHost
{
    /// <summary>
    /// Provider factory for the appHostConfig provider: a site, an application of a site
    /// ("site/app") or, with an empty path, the whole web server configuration.
    /// </summary>
    [mr.ProviderAttribute]
    internal class AppHostConfig : yb.ProviderBase
    {
        public override string Name
        {
            get { return AppHostConfigProvider.ProviderTag; }
        }

        protected override acp.ProviderBase Create(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context)
        {
            return new AppHostConfigProvider(info, context);
        }

        public override string DisplayName
        {
            get { return Deployment.Resources.StringResources.AppHostConfigProviderDescription; }
        }

        public override string Description
        {
            get { return Deployment.Resources.StringResources.ProviderFriendlyNameAppHostConfig; }
        }

        public override string SiteName
        {
            get { return "Default Web Site"; }
        }

        public override Permissions.PermissionFlags ProviderKind
        {
            get { return Permissions.PermissionFlags.Configuration; }
        }
    }
}
