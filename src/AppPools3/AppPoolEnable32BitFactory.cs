/*
 * Registers a provider factory whose name comes from
 * AppPoolEnable32BitSetting.AppPoolEnable32BitKey, so the factory and its provider share one name.
 * Create returns a new AppPoolEnable32BitSetting for each request. The factory lists a single
 * Enable32BitSetting as supported, offers DefaultAppPool as the sample site and asks only for the
 * AppPool permission.
 */
using Deployment.Resources;

namespace AppPools3
{
    /// <summary>
    /// The appPoolEnable32Bit provider: whether a pool runs 32-bit applications (setting
    /// Enable32Bit).
    /// </summary>
    [mr.ProviderAttribute]
    internal class AppPoolEnable32BitFactory : yb.ProviderBase
    {
        public override string Name { get { return AppPoolEnable32BitSetting.AppPoolEnable32BitKey; } }
        protected override acp.ProviderBase Create(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context) { return new AppPoolEnable32BitSetting(info, context); }
        public override string DisplayName { get { return StringResources.AppPoolBitnessProviderDescription; } }
        public override string Description { get { return StringResources.ProviderFriendlyNameAppPoolBitness; } }
        public override string SiteName { get { return "DefaultAppPool"; } }
        public override ach.DeploymentSetting[] GetSupportedSettings() { return new ach.DeploymentSetting[] { new Settings32.Enable32BitSetting() }; }
        public override Permissions.PermissionFlags ProviderKind { get { return Permissions.PermissionFlags.AppPool; } }
    }
}
