/*
 * Registers the metaKey provider, which hands each request to uj.MetaKeyProvider, passing the
 * deployment context, the request info, the target name and false. Besides its display texts, it
 * reports a fixed site name and the Application permission kind. It offers two settings, named
 * MetadataGetInherited and UseRealAbo.
 */
namespace MetaKeys2
{
    /// <summary>
    /// Metabase key provider.
    /// </summary>
    [mr.ProviderAttribute]
    internal class MetaKeyProvider : yb.ProviderBase
    {
        public const string MetaKeyName = "metaKey";

        public override string Name
        {
            get
            {
                return "metaKey";
            }
        }

        protected override acp.ProviderBase Create(Providers4.ProviderInfo info,
                                    Deployment.Session.DeploymentContext context)
        {
#pragma warning disable 618
            return new uj.MetaKeyProvider(context, info, info.Name, false);
#pragma warning restore 618
        }

        public override string DisplayName
        {
            get
            {
                return Deployment.Resources.StringResources.MetaKeyProviderDescription;
            }
        }

        public override string SiteName
        {
            get
            {
                // Fixed metabase path this provider reports as its site name.
                return "LM/W3SVC/1/ROOT";
            }
        }

        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            // Only these two named settings are offered for this provider.
            return new ach.DeploymentSetting[] { 
                new cu.DeploymentSyncAttribute("MetadataGetInherited"), 
                new cu.DeploymentSyncAttribute("UseRealAbo") };
        }

        public override string Description
        {
            get
            {
                return Deployment.Resources.StringResources.ProviderFriendlyNameMetaKey;
            }
        }

        public override Permissions.PermissionFlags ProviderKind
        {
            get
            {
                return Permissions.PermissionFlags.Application;
            }
        }
    }
}
