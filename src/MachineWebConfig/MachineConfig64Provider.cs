namespace MachineWebConfig
{
    /// <summary>
    /// Provider that points to the 64-bit machine.config file of the runtime
    /// </summary>
    [mr.ProviderAttribute]
    internal class MachineConfig64Provider : MachineWebConfigProvider
    {
        public override string Name
        {
            get { return "machineConfig64"; }
        }

        protected override acp.ProviderBase Create(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context)
        {
            string path = App.VersionedConfig.VersionedConfigProvider.GetMachineConfigPath(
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
            get { return Deployment.Resources.StringResources.MachineConfig64ProviderDescription; }
        }

        public override string Description
        {
            get { return Deployment.Resources.StringResources.ProviderFriendlyNameMachineConfig64; }
        }
    }
}
