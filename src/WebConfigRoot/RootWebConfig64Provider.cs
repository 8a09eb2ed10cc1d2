namespace WebConfigRoot
{
    /// <summary>
    /// Provider that points to the 64-bit root web.config file of the runtime
    /// </summary>
    [mr.ProviderAttribute]
    internal class RootWebConfig64Provider : RootWebConfigProvider
    {
        public override string Name
        {
            get { return "rootWebConfig64"; }
        }

        protected override acp.ProviderBase Create(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context)
        {
            string path = App.VersionedConfig.VersionedConfigProvider.GetWebConfigPath(
                App.VersionedConfig.VersionedConfigProvider.GetNetFxVersion(info.Target));

            // A 32-bit process resolves into the framework folder; this provider keeps to framework64.
            if (!abs.RuntimeEnvironment.Is64Bit)
            {
                path = path.Replace("\\framework\\", "\\framework64\\");
            }

            return new App.VersionedConfig.VersionedConfigProvider(info, context, this.Name, path, info.Name);
        }

        public override string DisplayName
        {
            get { return Deployment.Resources.StringResources.RootWebConfig64ProviderDescription; }
        }

        public override string Description
        {
            get { return Deployment.Resources.StringResources.ProviderFriendlyNameRootWebConfig64; }
        }
    }
}
