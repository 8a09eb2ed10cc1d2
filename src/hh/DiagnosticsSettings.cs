namespace hh
{
    /// <summary>
    /// Whether work runs under the remote agent's per-user delegation. The delegation is in effect
    /// only when the program is hosted by the web server (the agent handler); the command-line tool
    /// is never hosted.
    /// </summary>
    internal static class DiagnosticsSettings
    {
        /// <summary>
        /// The default for DeploymentOptions.EnableDiagnostics.
        /// </summary>
        internal static bool IsEnabled()
        {
            return System.Web.Hosting.HostingEnvironment.IsHosted;
        }

        /// <summary>
        /// Whether the delegation rules let the request's user run the operation (Read, Write ...)
        /// of the provider on the path. The rules are the web server's management service's, which
        /// this machine lacks: with no rule, the agent's own checks (authentication) decide alone.
        /// </summary>
        internal static bool IsOperationAllowed(string providerName, string operation, string path)
        {
            return true;
        }
    }
}
