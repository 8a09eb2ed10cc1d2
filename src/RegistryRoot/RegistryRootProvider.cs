/*
 * Registers the regKey provider, which serves a registry key by constructing jw.RegistryHelper for
 * each request. The name is given by the request. The provider also reports a fixed .NET Framework
 * key path as its site name, along with its display texts.
 */
namespace RegistryRoot
{
    /// <summary>
    /// Registry key provider.
    /// </summary>
    [mr.ProviderAttribute]
    internal class RegistryRootProvider : yb.ProviderBase
    {
        public const string RegKeyName = "regKey";

        public override string Name
        {
            get
            {
                return "regKey";
            }
        }

        protected override acp.ProviderBase Create(Providers4.ProviderInfo info,
                                    Deployment.Session.DeploymentContext context)
        {
            // The third argument is null, and info.Name is passed as the key path for the new
            // provider.
            return new jw.RegistryHelper(info, context, null,
                info.Name);
        }

        public override string DisplayName
        {
            get
            {
                return Deployment.Resources.StringResources.RegKeyProviderDescription;
            }
        }

        public override string SiteName
        {
            get
            {
                // Fixed key path reported as this provider's site name.
                return "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\.NETFramework";
            }
        }

        public override string Description
        {
            get
            {
                return Deployment.Resources.StringResources.ProviderFriendlyNameRegKey;
            }
        }
    }
}
