// Stand-in for the web server's configuration system (applicationHost.config), compiled into the
// program: the admin manager over the applicationHost.config XML file, typed by the schema
// files of the schema folder. A section read at MACHINE/WEBROOT/APPHOST/<site>[/<app>] is merged
// over the levels above it (<location path=...> elements, and the web.config files of the site's
// folders); writes go to its own level.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Interop.MetadataAccess;

namespace AppHostAdmin
{
    internal class AdminManager : aac.IAdminManager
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
                AddWebConfigSection(string.Join("/", parts, 0, i), sectionName, inherited);
            }
            if (parts.Length > 0)
            {
                AddWebConfigSection(location, sectionName, inherited);
            }
            XmlElement own = FindLocation(location);
            own = own == null ? null : FindSection(own, sectionName);
            return new ConfigElement(this, sectionName, GetSchema(sectionName), inherited, own, () => EnsureSection(EnsureLocation(location), sectionName));
        }

        /// <summary>
        /// The section of the web.config file in the physical folder of a site path ("Site A" or
        /// "Site A/app"), when there is one: the configuration system reads it below the server's
        /// levels.
        /// </summary>
        private void AddWebConfigSection(string path, string sectionName, List<XmlElement> levels)
        {
            string folder = path.Length == 0 ? null : PhysicalPathOf(path);
            string file = folder == null ? null : Path.Combine(folder.Replace('\\', Path.DirectorySeparatorChar), "web.config");
            if (file != null && File.Exists(file))
            {
                XmlDocument webConfig = new XmlDocument();
                webConfig.XmlResolver = null;
                webConfig.Load(file);
                XmlElement section = FindSection(webConfig.DocumentElement, sectionName);
                if (section != null)
                {
                    levels.Add(section);
                }
            }
        }

        /// <summary>
        /// The physical folder of "Site A/app/dir": the physical path of the virtual directory of the
        /// application that holds it (the longest matching paths), environment variables expanded,
        /// with the rest of the path below it; null when the site is not configured.
        /// </summary>
        private string PhysicalPathOf(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            string rest = parts.Length > 1 ? "/" + parts[1] : "/";
            XmlElement sites = FindSection(_document.DocumentElement, "system.applicationHost/sites");
            XmlElement site = sites == null ? null : sites.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name == "site" && string.Equals(e.GetAttribute("name"), parts[0], StringComparison.OrdinalIgnoreCase));
            XmlElement application = site == null ? null : LongestMatch(site, "application", rest);
            string appPath = application == null ? null : application.GetAttribute("path").TrimEnd('/');
            XmlElement directory = application == null ? null : LongestMatch(application, "virtualDirectory", rest.Substring(appPath.Length));
            if (directory == null)
            {
                return null;
            }
            string below = rest.Substring(appPath.Length + directory.GetAttribute("path").TrimEnd('/').Length).Trim('/');
            string physicalPath = Environment.ExpandEnvironmentVariables(directory.GetAttribute("physicalPath"));
            return below.Length == 0 ? physicalPath : physicalPath.TrimEnd('\\', '/') + "/" + below;
        }

        private static XmlElement LongestMatch(XmlElement parent, string name, string path)
        {
            return parent.ChildNodes.OfType<XmlElement>()
                .Where(e => e.Name == name && (path + "/").StartsWith(e.GetAttribute("path").TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(e => e.GetAttribute("path").Length).FirstOrDefault();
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
