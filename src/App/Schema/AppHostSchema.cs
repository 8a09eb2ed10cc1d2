/*
 * Provider factory registered under the name appHostSchema; Create builds a
 * ConfigSchema.AppHostSchemaProvider from the entry and context it is given. It reports an empty
 * SiteName and the SmartTransform permission kind, and takes its display name and description from
 * resource strings.
 */
namespace App.Schema
{
    [mr.ProviderAttribute]
    class AppHostSchema : yb.ProviderBase
    {
        public const string SchemaNameText = "appHostSchema";

        public override string Name
        {
            get { return AppHostSchema.SchemaNameText; }
        }

        protected override acp.ProviderBase Create(Providers4.ProviderInfo extensionStoreEntry, Deployment.Session.DeploymentContext cachedConnectionState)
        {
            // Each call creates a new provider instance.
            return new ConfigSchema.AppHostSchemaProvider(extensionStoreEntry, cachedConnectionState);
        }

        public override string DisplayName
        {
            get { return Deployment.Resources.StringResources.AppHostSchemaProviderDescription; }
        }

        public override string SiteName
        {
            get { return string.Empty; }
        }

        public override string Description
        {
            get { return Deployment.Resources.StringResources.ProviderFriendlyNameAppHostSchema; }
        }

        public override Permissions.PermissionFlags ProviderKind
        {
            get
            {
                return Permissions.PermissionFlags.SmartTransform;
            }
        }
    }
}
