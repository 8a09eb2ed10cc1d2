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
        /// The delegated scope a web server change runs in when the program is hosted; the
        /// command-line tool is never hosted, so there is no scope to enter: null, which a using
        /// block ends as nothing.
        /// </summary>
        internal static System.IDisposable BeginScope(bool silent, string operation, string path, App.Delegation.DelegationContextCache tracer)
        {
            return null;
        }

        /// <summary>
        /// Whether the caller may run the operation of the provider on the path. The command-line
        /// tool works as its own user and may; under the agent the delegation rules would decide
        /// for a remote user, and they are not in the build, so there only a local request (which
        /// the agent trusts, asking it for no credentials) is allowed.
        /// </summary>
        internal static bool IsOperationAllowed(string providerName, string operation, string path)
        {
            return !IsEnabled() || (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Request.IsLocal);
        }
    }
}
