using Deployment.Resources;
using Deployment.Session;
using Providers4;

namespace App.Gac
{
    /// <summary>
    /// The gacAssembly provider: an assembly in the global assembly cache, named by its (partial)
    /// name, or a strong-named assembly file by its full path.
    /// </summary>
    [mr.Provider]
    internal class GacAssemblyProvider : yb.ProviderBase
    {
        public override string Name
        {
            get { return "gacAssembly"; }
        }

        protected override acp.ProviderBase Create(ProviderInfo info, DeploymentContext context)
        {
            return new GacInstallProvider(info, context, info.Name);
        }

        public override string DisplayName
        {
            get { return StringResources.GacAssemblyProviderDescription; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameGacAssembly; }
        }
    }
}
