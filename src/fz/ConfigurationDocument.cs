namespace fz
{
    /// <summary>
    /// A document of the web server's configuration: its sections at a configuration path and
    /// its locations.
    /// </summary>
    internal class ConfigurationDocument
    {
        private readonly AppHostAdmin.AdminManager _manager;

        internal ConfigurationDocument(AppHostAdmin.AdminManager manager)
        {
            _manager = manager;
        }

        public Interop.MetadataAccess.ConfigurationElement2 GetAdminSection(string sectionName, string configPath)
        {
            return _manager.GetAdminSection(sectionName, configPath);
        }

        /// <summary>
        /// The section declarations (configSections).
        /// </summary>
        public SectionGroups.ISectionGroup RootSectionGroup
        {
            get { return _manager.RootSectionGroup; }
        }

        public Locations.ILocationCollection Locations
        {
            get { return _manager.Locations; }
        }
    }
}
