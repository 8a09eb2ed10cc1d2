using System.Collections.Generic;

namespace nl
{
    /// <summary>
    /// The native module entries recorded in one section (its path, e.g.
    /// system.webServer/modules) of a location.
    /// </summary>
    internal class SectionEntries
    {
        private readonly List<NativeModule> _entries = new List<NativeModule>();

        public SectionEntries(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public List<NativeModule> EntriesList
        {
            get { return _entries; }
        }
    }
}
