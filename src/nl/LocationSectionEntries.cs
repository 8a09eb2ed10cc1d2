using System.Collections.Generic;

namespace nl
{
    /// <summary>
    /// The sections of one location (its path, "" for the server level) holding recorded native
    /// module entries.
    /// </summary>
    internal class LocationSectionEntries
    {
        private readonly List<SectionEntries> _sections = new List<SectionEntries>();

        public LocationSectionEntries(string locationName)
        {
            LocationName = locationName;
        }

        public string LocationName { get; private set; }

        public List<SectionEntries> SectionEntriesList
        {
            get { return _sections; }
        }
    }
}
