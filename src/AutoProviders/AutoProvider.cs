/*
 * Describes the deployment provider reached by the keyword "auto". Create builds an
 * AutoKeyProvider from the provider info and deployment context. The other properties return fixed
 * values: display text and description from StringResources, an empty site name and the General
 * permission kind.
 */
using Deployment.AutoKeys;
using Deployment.Resources;
using Deployment.Session;
using Permissions;
using Providers4;

namespace AutoProviders
{
    [mr.ProviderAttribute]
    internal class AutoProvider : yb.ProviderBase
    {
        public const string AutoKeyword = "auto";
        public override string Name
        {
            get
            {
                return AutoKeyword;
            }
        }

        protected override acp.ProviderBase Create(ProviderInfo type, DeploymentContext context)
        {
            // Each call builds a new AutoKeyProvider; nothing is kept on this class between calls.
            return new AutoKeyProvider(type, context);
        }

        public override string DisplayName
        {
            get
            {
                return StringResources.AutoProviderDescription;
            }
        }

        public override string SiteName
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Description
        {
            get
            {
                return StringResources.ProviderFriendlyNameAuto;
            }
        }

        public override PermissionFlags ProviderKind
        {
            get
            {
                return PermissionFlags.General;
            }
        }
    }
}
