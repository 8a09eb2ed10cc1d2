// Stand-in for the web server's administration library (not available here): the server
// manager over %WINDIR%\system32\inetsrv\config\applicationHost.config, the same file the
// program's own configuration host reads, with its values typed by the schema files of the
// schema folder beside it (<sectionSchema name=> with <attribute name= type= defaultValue=>,
// <element name=> and <collection addElement=>). Only the members the program calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager : IDisposable
    {
        private Configuration _configuration;

        /// <summary>
        /// The configuration as the file holds it now.
        /// </summary>
        public Configuration GetApplicationHostConfiguration()
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("WINDIR") ?? string.Empty, "system32", "inetsrv", "config");
            _configuration = new Configuration(Path.Combine(folder, "applicationHost.config"), Path.Combine(folder, "schema"));
            return _configuration;
        }

        /// <summary>
        /// Writes the changes to the file; an entry added twice to a collection fails with
        /// ERROR_ALREADY_EXISTS and writes nothing.
        /// </summary>
        public void CommitChanges()
        {
            if (_configuration.HasDuplicate)
            {
                throw new COMException("Cannot add a duplicate collection entry.", unchecked((int)0x800700B7));
            }
            _configuration.Save();
        }

        public void Dispose()
        {
        }
    }

    public sealed class Configuration
    {
        private readonly string _file;
        private readonly Dictionary<string, XmlElement> _schema = new Dictionary<string, XmlElement>(StringComparer.OrdinalIgnoreCase);
        internal readonly XmlDocument Document = new XmlDocument();
        internal bool HasDuplicate;

        internal Configuration(string file, string schemaFolder)
        {
            _file = file;
            Document.Load(file);
            foreach (string schemaFile in Directory.Exists(schemaFolder) ? Directory.GetFiles(schemaFolder, "*.xml") : new string[0])
            {
                XmlDocument schema = new XmlDocument();
                schema.Load(schemaFile);
                foreach (XmlElement section in schema.GetElementsByTagName("sectionSchema"))
                {
                    _schema[section.GetAttribute("name")] = section;
                }
            }
        }

        internal void Save()
        {
            Document.Save(_file);
        }

        public ConfigurationSection GetSection(string sectionPath)
        {
            return GetSection(sectionPath, string.Empty);
        }

        /// <summary>
        /// The section as it applies at the location (a site, or a path below it): each attribute
        /// from the deepest level that sets it; changes are written to that location. A site
        /// that does not exist fails with FileNotFoundException.
        /// </summary>
        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            XmlElement schema;
            if (!_schema.TryGetValue(sectionPath, out schema))
            {
                throw new COMException("Unrecognized configuration path '" + sectionPath + "'.", unchecked((int)0x80070490));
            }
            string[] parts = (locationPath ?? string.Empty).Trim('/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            bool siteFound = parts.Length == 0;
            foreach (XmlElement site in Document.SelectNodes("/configuration/system.applicationHost/sites/site"))
            {
                siteFound |= string.Equals(site.GetAttribute("name"), parts.Length == 0 ? null : parts[0], StringComparison.OrdinalIgnoreCase);
            }
            if (!siteFound)
            {
                throw new FileNotFoundException("The site '" + parts[0] + "' does not exist.", locationPath);
            }
            List<string> levels = new List<string> { string.Empty };
            for (int i = 1; i <= parts.Length; i++)
            {
                levels.Add(string.Join("/", parts, 0, i));
            }
            return new ConfigurationSection(this, schema, levels, sectionPath);
        }

        /// <summary>
        /// The element at the path below the location (the file's root for ""), made when
        /// create is set, else null when it is missing.
        /// </summary>
        internal XmlElement Find(string location, string path, bool create)
        {
            XmlElement element = location.Length == 0 ? Document.DocumentElement : null;
            foreach (XmlNode node in Document.DocumentElement.ChildNodes)
            {
                if (element == null && node.Name == "location" && string.Equals(((XmlElement)node).GetAttribute("path").Trim('/'), location, StringComparison.OrdinalIgnoreCase))
                {
                    element = (XmlElement)node;
                }
            }
            if (element == null && create)
            {
                element = (XmlElement)Document.DocumentElement.AppendChild(Document.CreateElement("location"));
                element.SetAttribute("path", location);
            }
            foreach (string part in path.Split('/'))
            {
                if (element == null)
                {
                    return null;
                }
                element = element[part] ?? (create ? (XmlElement)element.AppendChild(Document.CreateElement(part)) : null);
            }
            return element;
        }
    }
}
