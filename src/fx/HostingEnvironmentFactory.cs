namespace fx
{
    /// <summary>
    /// Makes the hosting environment of an engine that works through a remote agent.
    /// </summary>
    internal static class HostingEnvironmentFactory
    {
        internal static vi.IHostingEnvironment CreateRemote()
        {
            return new RemoteHostingEnvironment();
        }

        /// <summary>
        /// The agent resolves site slots on its side, where the sites are: a path is handed to it
        /// as given.
        /// </summary>
        private class RemoteHostingEnvironment : vi.IHostingEnvironment
        {
            public string GetPathFromSiteSlotId(string path, ServerConfiguration.ConfigurationPaths credentials, out bool applySlotOnRoot)
            {
                applySlotOnRoot = false;
                return path;
            }

            /// <summary>
            /// A site slot's pool is the agent's to know: the objects that ask for it run on the
            /// agent's side, where the sites are.
            /// </summary>
            public System.Security.Principal.IdentityReference GetAppPoolIdentity(string siteSlotId)
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
