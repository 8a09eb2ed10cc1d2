using Microsoft.Web.Administration;

namespace Constants.ApplicationHost
{
    /// <summary>
    /// IIS config sections that should be recreated if any content is
    /// replicated inside of them (e.g. ancestor V-Dir/App/appPool
    /// property/Security). Leading and trailing '/' (forward slash) is not
    /// allowed.
    /// </summary>
    internal static class ApplicationHostPaths
    {
        /// <summary>
        /// Per the summary, these have no leading or trailing slash. They name config sections, not
        /// metabase paths like "/LM/W3SVC".
        /// </summary>
        internal const string SitesPath = "system.applicationHost/sites";
        internal const string AppPoolsPath = "system.applicationHost/applicationPools";

        internal const string AuthenticationPath = "system.webServer/security/authentication";
    }
}
