/*
 * Defines a read-only provider type whose Name is the constant "readOnlyMetaKey" and whose Create
 * builds a uj.MetaKeyProvider. It reports a fixed site path, "LM/W3SVC/1/ROOT", and two supported
 * settings, MetadataGetInherited and UseRealAbo.
 */
using Deployment.Resources;
using Deployment.Session;
using Permissions;
using Providers4;

namespace Providers.Iis
{
    [mr.Provider]
    internal class IisRootProvider : yb.ProviderBase
    {
        /// <summary>
        /// Also serves as the value of Name, so the provider is looked up under this exact string.
        /// </summary>
        public const string ReadOnlyMetaKey = "readOnlyMetaKey";

        public override string Name
        {
            get { return ReadOnlyMetaKey; }
        }

        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.ReadOnly; }
        }

        protected override acp.ProviderBase Create(ProviderInfo info, DeploymentContext context)
        {
            // Each call builds a new uj.MetaKeyProvider from the given context and info, passing
            // info.Name as its name and a literal true.
            return new uj.MetaKeyProvider(context, info, info.Name, true);
        }

        public override string DisplayName
        {
            get { return StringResources.MetaKeyProviderDescription; }
        }

        public override string SiteName
        {
            get { return "LM/W3SVC/1/ROOT"; }
        }

        /// <summary>
        /// Builds a new array on each call, so a caller that changes the returned array does not
        /// affect later calls.
        /// </summary>
        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            return new ach.DeploymentSetting[] {
                new cu.DeploymentSyncAttribute("MetadataGetInherited"),
                new cu.DeploymentSyncAttribute("UseRealAbo")
            };
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameROMetaKey; }
        } 
    }
}
