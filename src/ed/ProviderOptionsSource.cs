namespace ed
{
    /// <summary>
    /// The connection values a DeploymentOptions is built from: the remote server, the
    /// credentials, the log file and whether an untrusted certificate is accepted.
    /// </summary>
    public class ProviderOptionsSource
    {
        public string ServerUrl { get; set; }

        public string AuthenticationType { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string LogFilePath { get; set; }

        /// <summary>
        /// SetParam means an untrusted certificate is allowed.
        /// </summary>
        public ResultCodes.ResultCode TrustMode { get; set; }
    }
}
