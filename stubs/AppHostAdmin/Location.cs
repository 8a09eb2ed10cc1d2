// Stand-in for the web server's configuration system (applicationHost.config), compiled into the
// program: the locations of the file (the server level "" first, then each <location path=...>)
// and the sections each holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Interop.MetadataAccess;

namespace AppHostAdmin
{
    internal class Location : Interop.ConfigManagement.IConfigManager
    {
        private readonly AdminManager _manager;
        private readonly string _path;

        internal Location(AdminManager manager, string path)
        {
            _manager = manager;
            _path = path;
        }

        public string Name
        {
            get { return _path; }
        }

        /// <summary>
        /// The declared sections this location sets, by their group/section path.
        /// </summary>
        private List<string> Sections
        {
            get
            {
                XmlElement container = _manager.FindLocation(_path);
                return _manager.SectionPaths.Where(path => container != null && AdminManager.FindSection(container, path) != null).ToList();
            }
        }

        public uint Count
        {
            get { return (uint)Sections.Count; }
        }

        /// <summary>
        /// A section as this location alone sets it (nothing inherited).
        /// </summary>
        public ConfigurationElement2 this[object index]
        {
            get
            {
                string section = index as string ?? Sections[Convert.ToInt32(index)];
                return new ConfigElement(_manager, section, _manager.GetSchema(section), new List<XmlElement>(),
                    AdminManager.FindSection(_manager.FindLocation(_path), section), () => _manager.EnsureSection(_manager.EnsureLocation(_path), section)) { LevelAlone = true };
            }
        }

        public ConfigurationElement2 AddConfigSection(string sectionName)
        {
            _manager.EnsureSection(_manager.EnsureLocation(_path), sectionName);
            return this[sectionName];
        }

        public void DeleteConfigSection(object index)
        {
            XmlElement section = ((ConfigElement)this[index]).OwnIfAny;
            if (section != null)
            {
                section.ParentNode.RemoveChild(section);
            }
        }
    }

    internal class LocationCollection : Locations.ILocationCollection
    {
        private readonly AdminManager _manager;

        internal LocationCollection(AdminManager manager)
        {
            _manager = manager;
        }

        private List<string> Paths
        {
            get
            {
                List<string> paths = new List<string> { string.Empty };
                paths.AddRange(_manager.LocationElements.Select(location => location.GetAttribute("path").Trim('/')).Where(path => path.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase));
                return paths;
            }
        }

        public uint Count
        {
            get { return (uint)Paths.Count; }
        }

        public Interop.ConfigManagement.IConfigManager this[object p0]
        {
            get { return new Location(_manager, p0 as string ?? Paths[Convert.ToInt32(p0)]); }
        }

        public Interop.ConfigManagement.IConfigManager AddLocation(string p0)
        {
            _manager.EnsureLocation(p0.Trim('/'));
            return new Location(_manager, p0.Trim('/'));
        }

        public void DeleteLocation(object p0)
        {
            XmlElement location = _manager.FindLocation(p0 as string ?? Paths[Convert.ToInt32(p0)]);
            if (location != null && location != _manager.Document.DocumentElement)
            {
                location.ParentNode.RemoveChild(location);
            }
        }
    }
}
