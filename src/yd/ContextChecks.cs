using System.Security.Principal;
using Deployment.Session;

namespace yd
{
    /// <summary>
    /// What a sync's context allows.
    /// </summary>
    internal static class ContextChecks
    {
        /// <summary>
        /// True when the sync runs without administrator rights (off Windows: not as root), so it
        /// cannot open the web server's configuration itself.
        /// </summary>
        internal static bool IsRestricted(DeploymentContext context)
        {
            return !new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
