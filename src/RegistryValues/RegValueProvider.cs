/*
 * Registers the regValue provider, which serves a single registry value by constructing a
 * RegistryValueProvider for each request. The value is named by the request. The provider also
 * reports a fixed value path under the .NET Framework key as its site name.
 */
namespace RegistryValues
{
    /// <summary>
    /// Registry value provider.
    /// </summary>
    [mr.ProviderAttribute]
    internal class RegValueProvider : yb.ProviderBase
    {
        public const string RegValueName = "regValue";

        public override string Name
        {
            get
            {
                return "regValue";
            }
        }

        protected override acp.ProviderBase Create(Providers4.ProviderInfo info,
                                    Deployment.Session.DeploymentContext context)
        {
            // The helper argument is null, the same way CertStoreSettings.AddChild creates its
            // regValue children.
            return new RegistryProviders.RegistryValueProvider(info, context, (jw.RegistryHelper)null, info.Name);
        }

        public override string DisplayName
        {
            get
            {
                return Deployment.Resources.StringResources.RegValueProviderDescription;
            }
        }

        public override string SiteName
        {
            get
            {
                // Fixed value path reported as this provider's site name.
                return "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\.NETFramework\\DbgJITDebugLaunchSetting";
            }
        }

        public override string Description
        {
            get
            {
                return Deployment.Resources.StringResources.ProviderFriendlyNameRegValue;
            }
        }
    }
}
