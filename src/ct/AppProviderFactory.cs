using App.IisVersions;
using Deployment.Session;
using SettingsCollections;

namespace ct
{
    /// <summary>
    /// Makes the createApp object of the web server the machine runs: over applicationHost.config
    /// for version 7 and later, over the metabase before.
    /// </summary>
    internal static class AppProviderFactory
    {
        internal static RuleApplicationHandler Create(bool hasPath, string name, DeploymentContext context, SettingsCollection settings)
        {
            string path = hasPath ? name ?? string.Empty : null;
            if (IisVersionChecks.IsIis7OrNewer)
            {
                return new Deployment.Applications.ApplicationProvider(settings, path, context);
            }
            return new ApplicationPools.AppPoolResolver(settings, path, context);
        }
    }
}
