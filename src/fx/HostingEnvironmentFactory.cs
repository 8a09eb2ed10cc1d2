namespace fx
{
    /// <summary>
    /// Makes the hosting environment of a remote agent. Stand-in: the remote agent service is not
    /// part of this program, so the environment it gives refuses every request.
    /// </summary>
    internal static class HostingEnvironmentFactory
    {
        internal static vi.IHostingEnvironment CreateRemote()
        {
            return new RemoteHostingEnvironment();
        }

        private class RemoteHostingEnvironment : vi.IHostingEnvironment
        {
            public string GetPathFromSiteSlotId(string path, ServerConfiguration.ConfigurationPaths credentials, out bool applySlotOnRoot)
            {
                throw ja.NestedProviderInfo.Unreachable();
            }

            public System.Security.Principal.IdentityReference GetAppPoolIdentity(string siteSlotId)
            {
                throw ja.NestedProviderInfo.Unreachable();
            }
        }
    }
}
