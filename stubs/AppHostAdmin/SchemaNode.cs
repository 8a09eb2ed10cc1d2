// Stand-in for the web server's configuration system (applicationHost.config), compiled into the
// program: the schema of one section, element or collection entry, read from the schema files of
// the schema folder (<configSchema><sectionSchema name="group/section"> holding <attribute name=
// type= defaultValue= isUniqueKey=>, <element name=> and <collection addElement=>).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace AppHostAdmin
{
    internal class SchemaNode
    {
        internal readonly List<XmlElement> Attributes = new List<XmlElement>();
        internal readonly Dictionary<string, SchemaNode> Elements = new Dictionary<string, SchemaNode>();
        internal readonly Dictionary<string, SchemaNode> Items = new Dictionary<string, SchemaNode>();

        internal SchemaNode(XmlElement definition)
        {
            foreach (XmlNode node in definition.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child == null)
                {
                    continue;
                }
                if (child.Name == "attribute")
                {
                    Attributes.Add(child);
                }
                else if (child.Name == "element")
                {
                    Elements[child.GetAttribute("name")] = new SchemaNode(child);
                }
                else if (child.Name == "collection")
                {
                    // A collection makes its owner hold entries under the addElement name(s),
                    // each described by the collection's own attributes and elements.
                    SchemaNode entry = new SchemaNode(child);
                    foreach (string name in child.GetAttribute("addElement").Split(','))
                    {
                        Items[name.Trim()] = entry;
                    }
                }
            }
        }

        internal XmlElement GetAttribute(string name)
        {
            return Attributes.Find(a => a.GetAttribute("name") == name);
        }

        /// <summary>
        /// Each attribute marked isUniqueKey is unique within its collection.
        /// </summary>
        internal IEnumerable<string> UniqueKeys
        {
            get
            {
                foreach (XmlElement attribute in Attributes)
                {
                    if (attribute.GetAttribute("isUniqueKey") == "true")
                    {
                        yield return attribute.GetAttribute("name");
                    }
                }
            }
        }

        /// <summary>
        /// The section schemas of every .xml file in the folder, by section path.
        /// </summary>
        internal static Dictionary<string, SchemaNode> Load(string folder)
        {
            Dictionary<string, SchemaNode> sections = new Dictionary<string, SchemaNode>(StringComparer.OrdinalIgnoreCase);
            if (!Directory.Exists(folder))
            {
                return sections;
            }
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
            {
                XmlDocument document = new XmlDocument();
                using (Stream stream = File.OpenRead(file))
                {
                    document.Load(stream);
                }
                foreach (XmlElement section in document.GetElementsByTagName("sectionSchema"))
                {
                    sections[section.GetAttribute("name")] = new SchemaNode(section);
                }
            }
            return sections;
        }
    }
}
