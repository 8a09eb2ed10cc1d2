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
    }
}
