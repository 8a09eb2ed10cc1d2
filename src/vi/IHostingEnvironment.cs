namespace vi
{
    /// <summary>
    /// Where the engine runs: answers what depends on the host, such as the site slot a path
    /// belongs to.
    /// </summary>
    public interface IHostingEnvironment
    {
        string GetPathFromSiteSlotId(string path, ServerConfiguration.ConfigurationPaths credentials, out bool applySlotOnRoot);

        /// <summary>
        /// The account the application pool of the site slot runs as.
        /// </summary>
        System.Security.Principal.IdentityReference GetAppPoolIdentity(string siteSlotId);
    }
}
