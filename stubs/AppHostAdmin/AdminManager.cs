// Stand-in for the web server's configuration system (applicationHost.config), compiled into the
// program: the admin manager over the applicationHost.config XML file, typed by the schema
// files of the schema folder. A section read at MACHINE/WEBROOT/APPHOST/<site>[/<app>] is merged
// over the levels above it (<location path=...> elements); writes go to its own level.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Interop.MetadataAccess;

namespace AppHostAdmin
{
    internal class AdminManager : aac.aok
    {
        internal const string AppHostPath = "MACHINE/WEBROOT/APPHOST";

        private readonly string _file;
        private readonly XmlDocument _document = new XmlDocument();
        private readonly Dictionary<string, SchemaNode> _schema;

        internal AdminManager(string configFile, string schemaFolder)
        {
            _file = configFile;
            using (Stream stream = File.OpenRead(configFile))
            {
                _document.Load(stream);
            }
            _schema = SchemaNode.Load(schemaFolder);
        }

        internal XmlDocument Document
        {
            get { return _document; }
        }

        internal void Save()
        {
            using (Stream stream = File.Create(_file))
            {
                _document.Save(stream);
            }
        }

        /// <summary>
        /// The sections the file declares in its configSections, as group/section paths.
        /// </summary>
        internal List<string> SectionPaths
        {
            get
            {
                List<string> paths = new List<string>();
                XmlElement declarations = _document.DocumentElement["configSections"];
                if (declarations != null)
                {
                    AddSectionPaths(declarations, string.Empty, paths);
                }
                return paths;
            }
        }

        private static void AddSectionPaths(XmlElement group, string prefix, List<string> paths)
        {
            foreach (XmlNode node in group.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child != null && child.Name == "section")
                {
                    paths.Add(prefix + child.GetAttribute("name"));
                }
                else if (child != null && child.Name == "sectionGroup")
                {
                    AddSectionPaths(child, prefix + child.GetAttribute("name") + "/", paths);
                }
            }
        }

        /// <summary>
        /// The sections the schema files define.
        /// </summary>
        internal IEnumerable<string> SchemaSectionPaths
        {
            get { return _schema.Keys; }
        }

        internal SchemaNode GetSchema(string sectionPath)
        {
            SchemaNode schema;
            _schema.TryGetValue(sectionPath, out schema);
            return schema;
        }

        public ConfigurationElement2 GetAdminSection(string sectionName, string configPath)
        {
            // The levels of MACHINE/WEBROOT/APPHOST/Site A/app: the server level, "Site A" and
            // "Site A/app".
            string location = ToLocationPath(configPath);
            List<XmlElement> inherited = new List<XmlElement>();
            string[] parts = location.Length == 0 ? new string[0] : location.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                XmlElement container = FindLocation(string.Join("/", parts, 0, i));
                XmlElement level = container == null ? null : FindSection(container, sectionName);
                if (level != null)
                {
                    inherited.Add(level);
                }
            }
            XmlElement own = FindLocation(location);
            own = own == null ? null : FindSection(own, sectionName);
            return new ConfigElement(this, sectionName, GetSchema(sectionName), inherited, own, () => EnsureSection(EnsureLocation(location), sectionName));
        }

        internal static string ToLocationPath(string configPath)
        {
            string path = configPath.Trim('/');
            if (path.StartsWith(AppHostPath, StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(AppHostPath.Length);
            }
            return path.Trim('/');
        }

        /// <summary>
        /// The section declarations (configSections, made when missing).
        /// </summary>
        internal SectionGroups.ISectionGroup RootSectionGroup
        {
            get
            {
                XmlElement declarations = _document.DocumentElement["configSections"];
                if (declarations == null)
                {
                    declarations = _document.CreateElement("configSections");
                    _document.DocumentElement.PrependChild(declarations);
                }
                return new SectionGroup(declarations);
            }
        }

        public Locations.ILocationCollection Locations
        {
            get { return new LocationCollection(this); }
        }

        /// <summary>
        /// The configuration element for the server level (""), else the location element of that
        /// path, or null.
        /// </summary>
        internal XmlElement FindLocation(string path)
        {
            if (path.Length == 0)
            {
                return _document.DocumentElement;
            }
            foreach (XmlElement location in LocationElements)
            {
                if (string.Equals(location.GetAttribute("path").Trim('/'), path, StringComparison.OrdinalIgnoreCase))
                {
                    return location;
                }
            }
            return null;
        }

        internal IEnumerable<XmlElement> LocationElements
        {
            get
            {
                foreach (XmlNode node in _document.DocumentElement.ChildNodes)
                {
                    if (node is XmlElement && node.Name == "location")
                    {
                        yield return (XmlElement)node;
                    }
                }
            }
        }

        internal XmlElement EnsureLocation(string path)
        {
            XmlElement location = FindLocation(path);
            if (location == null)
            {
                location = _document.CreateElement("location");
                location.SetAttribute("path", path);
                _document.DocumentElement.AppendChild(location);
            }
            return location;
        }

        internal static XmlElement FindSection(XmlElement container, string sectionPath)
        {
            XmlElement element = container;
            foreach (string part in sectionPath.Split('/'))
            {
                element = element[part];
                if (element == null)
                {
                    return null;
                }
            }
            return element;
        }

        internal XmlElement EnsureSection(XmlElement container, string sectionPath)
        {
            XmlElement element = container;
            foreach (string part in sectionPath.Split('/'))
            {
                element = element[part] ?? (XmlElement)element.AppendChild(_document.CreateElement(part));
            }
            return element;
        }
    }
}
