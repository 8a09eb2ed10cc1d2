/*
 * Registers the serverRegSettings provider. It reports the ServerSettings permission kind, takes
 * its display text from string resources, returns an empty SiteName and creates
 * abh.ServerRegSettings for operations.
 */
using System;
using Deployment.Resources;
using Deployment.Session;
using Permissions;
using Providers4;

namespace ServerProviders
{
    [mr.ProviderAttribute]
    internal class ServerRegSettingsProvider : yb.ProviderBase
    {
        public const string ServerRegSettingsName = "serverRegSettings";

        public override string Name
        {
            get { return ServerRegSettingsName; }
        }

        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.ServerSettings; }
        }

        /// <summary>
        /// Creates a new instance on each call from the given provider info and context.
        /// </summary>
        protected override acp.ProviderBase Create(ProviderInfo contentSourceBase, DeploymentContext settings)
        {
            return new abh.ServerRegSettings(contentSourceBase, settings);
        }

        public override string DisplayName
        {
            get { return StringResources.ServerRegSettingsDescription; }
        }

        public override string SiteName
        {
            // Returns an empty string rather than a sample path.
            get { return String.Empty; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameServerRegSettings; }
        }
    }
}
