/*
 * Registers the appPoolNetFx provider with the deployment engine. The attribute marks the factory,
 * and Create returns an AppPoolNetFxProvider bound to the given info and context. The other
 * overrides return fixed metadata, one supported NetFxVersion setting and the AppPool permission
 * kind.
 */
using Deployment.Resources;

namespace Deployment.AppPools
{
    /// <summary>
    /// The appPoolNetFx provider: a pool's .NET Framework version (setting NetFxVersion).
    /// </summary>
    [mr.ProviderAttribute]
    internal class AppPoolNetFxFactory : yb.ProviderBase
    {
        public override string Name { get { return AppPoolNetFxProvider.ProviderId; } }
        protected override acp.ProviderBase Create(Providers4.ProviderInfo info, Session.DeploymentContext context) { return new AppPoolNetFxProvider(info, context); }
        public override string DisplayName { get { return StringResources.AppPoolManagedRuntimeVersionProviderDescription; } }
        public override string Description { get { return StringResources.ProviderFriendlyNameAppPoolManagedRuntimeVersion; } }
        public override string SiteName { get { return "DefaultAppPool"; } }
        /// <summary>
        /// A new array is built on every call, so a caller may change it without affecting others.
        /// </summary>
        public override ach.DeploymentSetting[] GetSupportedSettings() { return new ach.DeploymentSetting[] { new Providers.NetFxVersion.NetFxVersionSetting() }; }
        public override Permissions.PermissionFlags ProviderKind { get { return Permissions.PermissionFlags.AppPool; } }
    }
}
