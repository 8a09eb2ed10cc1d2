/*
 * Registers the setAcl provider with the deployment framework: its name comes from the
 * SetAclProvider element constant, Create builds a fresh SetAclProvider from each provider info
 * and context, GetSupportedSettings lists the settings it accepts, and both display texts come
 * from string resources.
 */
using Deployment.Resources;
using Deployment.Session;
using Providers4;

namespace App.Acl
{
    /// <summary>
    /// The setAcl provider: creates the folder (or, with setAclResourceType, the file) of its path
    /// and gives setAclUser the setAclAccess rights on it.
    /// </summary>
    [mr.Provider]
    internal class SetAclFactory : yb.ProviderBase
    {
        public override string Name
        {
            get { return Deployment.Providers.Acl.SetAclProvider.SetAclElement; }
        }

        protected override acp.ProviderBase Create(ProviderInfo info, DeploymentContext context)
        {
            // No instance is cached, so each call yields a separate provider.
            return new Deployment.Providers.Acl.SetAclProvider(info, context);
        }

        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            // Each call builds a new array, so changing the returned array does not affect later
            // calls.
            return new ach.DeploymentSetting[] {
                new si.StringSetting(Deployment.Providers.Acl.SetAclProvider.SetAclUserAttribute, Name),
                new SetAclAccessSetting(),
                new App.SetAcl.SetAclProvider()
            };
        }

        public override string DisplayName
        {
            get { return StringResources.SetAclProviderDescription; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameSetAclProvider; }
        }
    }
}
