/*
 * Registers a provider factory whose name comes from AppPoolPipelineSetting.PipelineModeName, so
 * the factory and the provider it builds share one name. Create returns a new
 * AppPoolPipelineSetting for each request. The factory lists a single PipelineModeSetting as
 * supported, offers DefaultAppPool as the sample site and asks only for the AppPool permission.
 */
using Deployment.Resources;

namespace AppPoolSettings2
{
    /// <summary>
    /// The appPoolPipeline provider: a pool's pipeline mode (setting PipelineMode).
    /// </summary>
    [mr.ProviderAttribute]
    internal class AppPoolPipelineFactory : yb.ProviderBase
    {
        public override string Name { get { return AppPoolPipelineSetting.PipelineModeName; } }
        protected override acp.ProviderBase Create(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context) { return new AppPoolPipelineSetting(info, context); }
        public override string DisplayName { get { return StringResources.AppPoolPipelineModeProviderDescription; } }
        public override string Description { get { return StringResources.ProviderFriendlyNameAppPoolPipelineMode; } }
        public override string SiteName { get { return "DefaultAppPool"; } }
        public override ach.DeploymentSetting[] GetSupportedSettings() { return new ach.DeploymentSetting[] { new PipelineModes.PipelineModeSetting() }; }
        public override Permissions.PermissionFlags ProviderKind { get { return Permissions.PermissionFlags.AppPool; } }
    }
}
