using System.Collections.Generic;

namespace aas
{
    /// <summary>
    /// A metabase key of App.Meta.MetaKeyEntryList: its path, its mode and its properties.
    /// </summary>
    internal class MetaKeyEntry
    {
        private readonly string _path;
        private readonly List<DebugDisplay.PropertyDisplay> _properties = new List<DebugDisplay.PropertyDisplay>();

        public MetaKeyEntry(string path)
        {
            _path = path;
        }

        public string Path
        {
            get { return _path; }
        }

        public Modes2.ModeKind Mode { get; set; }

        public List<DebugDisplay.PropertyDisplay> Properties
        {
            get { return _properties; }
        }
    }
}
