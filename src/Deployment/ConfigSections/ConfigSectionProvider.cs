/*
 * Registers the configSection provider factory, which supplies its name, localized text, a fixed
 * site path and the Configuration permission kind, and builds one MergedSectionNode per provider
 * instance.
 */
using Configuration2;
using Deployment.Resources;
using Deployment.Session;
using Permissions;
using mr;
using Providers4;

namespace Deployment.ConfigSections
{
    [ProviderAttribute]
    class ConfigSectionProvider : yb.ProviderBase
    {
        public const string ConfigSectionName = "configSection";
        
        public override string Name
        {
            get
            {
                return ConfigSectionName;
            }
        }

        /// <summary>
        /// Each instance is a MergedSectionNode named after the incoming ProviderInfo and sharing
        /// its deployment context.
        /// </summary>
        protected override acp.ProviderBase Create(ProviderInfo provider, DeploymentContext context)
        {
            return new MergedSectionNode(provider, context, provider.Name);
        }

        public override string Description
        {
            get { return StringResources.MergedSectionProviderDescription; }
        }

        public override string SiteName
        {
            // Fixed path that selects the site whose id attribute is 1 in the applicationHost
            // sites list.
            get { return "system.applicationHost/sites/site[@id='1']"; }
        }

        public override string DisplayName
        {
            get { return StringResources.ProviderFriendlyNameMergedSection; }
        }

        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.Configuration; }
        }
    }
}
