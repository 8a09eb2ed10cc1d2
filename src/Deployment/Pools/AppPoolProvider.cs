/*
 * Registers an application-pool configuration provider under the key "appPoolConfig". It creates
 * an AppPoolConfigObject for each provider context and reports its display strings, a default site
 * name of DefaultAppPool, and the AppPool permission kind.
 */
using Deployment.Resources;
using Deployment.Session;
using Permissions;

namespace Deployment.Pools
{ 
    /// <summary>
    /// A provider that syncs IIS app pool configuration.
    /// </summary>
    [mr.ProviderAttribute]
    internal class AppPoolProvider : yb.ProviderBase
    {   
        public const string AppPoolConfigKey = "appPoolConfig";
        public override string Name { get { return AppPoolConfigKey; }}
        /// <summary>
        /// Each call returns a new config object bound to the given contexts.
        /// </summary>
        protected override acp.ProviderBase Create(Providers4.ProviderInfo providerContext, DeploymentContext agentContext) { return new kw.AppPoolConfigObject(providerContext, agentContext); }   
        public override string DisplayName { get { return StringResources.AppPoolConfigProviderDescription; }}
        public override string SiteName { get { return "DefaultAppPool"; } }
        public override string Description { get { return StringResources.ProviderFriendlyNameAppPoolConfig; }}
        public override PermissionFlags ProviderKind { get { return PermissionFlags.AppPool; }}
    }
}
