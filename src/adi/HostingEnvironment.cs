namespace adi
{
    /// <summary>
    /// The engine running in this process on this machine: paths are used as given.
    /// </summary>
    internal class HostingEnvironment : vi.IHostingEnvironment
    {
        public string GetPathFromSiteSlotId(string path, ServerConfiguration.ConfigurationPaths credentials, out bool applySlotOnRoot)
        {
            applySlotOnRoot = false;
            return path;
        }

        /// <summary>
        /// Every site slot runs in this process, as its account.
        /// </summary>
        public System.Security.Principal.IdentityReference GetAppPoolIdentity(string siteSlotId)
        {
            return new System.Security.Principal.NTAccount(System.Environment.UserName);
        }
    }
}
