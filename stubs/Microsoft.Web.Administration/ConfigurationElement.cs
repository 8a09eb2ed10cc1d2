// Stand-in for the web server's administration library (not available here): a configuration
// element, its attributes and its collection, over the elements of applicationHost.config.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// An element read through the levels of its location (the server level first) and written at
    /// the last of them; or an entry of a collection, one XML element.
    /// </summary>
    public class ConfigurationElement
    {
        private readonly Configuration _configuration;
        private readonly XmlElement _schema;
        private readonly List<string> _levels;
        private readonly string _path;
        private readonly XmlElement _entry;

        internal ConfigurationElement(Configuration configuration, XmlElement schema, List<string> levels, string path, XmlElement entry)
        {
            _configuration = configuration;
            _schema = schema;
            _levels = levels;
            _path = path;
            _entry = entry;
        }

        internal XmlElement Entry
        {
            get { return _entry; }
        }

        private IEnumerable<XmlElement> Levels
        {
            get
            {
                if (_entry != null)
                {
                    yield return _entry;
                    yield break;
                }
                foreach (string level in _levels)
                {
                    XmlElement element = _configuration.Find(level, _path, false);
                    if (element != null)
                    {
                        yield return element;
                    }
                }
            }
        }

        private XmlElement Own(bool create)
        {
            return _entry ?? _configuration.Find(_levels[_levels.Count - 1], _path, create);
        }

        public ConfigurationElementSchema Schema
        {
            get { return new ConfigurationElementSchema(_schema.GetAttribute("name")); }
        }

        /// <summary>
        /// The attributes of the schema that have a value, set at some level or by default.
        /// </summary>
        public IEnumerable<ConfigurationAttribute> Attributes
        {
            get
            {
                List<ConfigurationAttribute> attributes = new List<ConfigurationAttribute>();
                foreach (XmlElement definition in _schema.SelectNodes("attribute"))
                {
                    ConfigurationAttribute attribute = GetAttribute(definition.GetAttribute("name"));
                    if (attribute.Value != null)
                    {
                        attributes.Add(attribute);
                    }
                }
                return attributes;
            }
        }

        /// <summary>
        /// A name the schema does not define still gives an attribute here, holding a level's
        /// untyped text or null, while Microsoft.Web.Administration throws for an attribute its
        /// schema does not know.
        /// </summary>
        public ConfigurationAttribute GetAttribute(string name)
        {
            XmlElement definition = (XmlElement)_schema.SelectSingleNode("attribute[@name='" + name + "']");
            string text = definition != null && definition.HasAttribute("defaultValue") ? definition.GetAttribute("defaultValue") : null;
            foreach (XmlElement level in Levels)
            {
                if (level.HasAttribute(name))
                {
                    text = level.GetAttribute(name);
                }
            }
            return new ConfigurationAttribute(name, ToValue(text, definition == null ? null : definition.GetAttribute("type")), () =>
            {
                XmlElement own = Own(false);
                if (own != null)
                {
                    own.RemoveAttribute(name);
                }
            });
        }

        /// <summary>
        /// The text as the schema types it; text that does not parse stays text.
        /// </summary>
        private static object ToValue(string text, string type)
        {
            bool flag;
            long number;
            if (text != null && type == "bool" && bool.TryParse(text, out flag))
            {
                return flag;
            }
            if (text != null && (type == "int64" || type == "int" || type == "uint") && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return type == "int64" ? (object)number : type == "int" ? (object)(int)number : (uint)number;
            }
            return text;
        }

        /// <summary>
        /// The name is not checked against the schema, and the value is written as text without
        /// validation; Microsoft.Web.Administration rejects an attribute its schema does not
        /// define.
        /// </summary>
        public void SetAttributeValue(string name, object value)
        {
            Own(true).SetAttribute(name, value is bool ? value.ToString().ToLowerInvariant() : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The elements the schema names below this one.
        /// </summary>
        public IEnumerable<ConfigurationElement> ChildElements
        {
            get
            {
                List<ConfigurationElement> children = new List<ConfigurationElement>();
                foreach (XmlElement definition in _schema.SelectNodes("element"))
                {
                    children.Add(new ConfigurationElement(_configuration, definition, _levels, _path + "/" + definition.GetAttribute("name"), null));
                }
                return children;
            }
        }

        public ConfigurationElementCollection GetCollection()
        {
            return new ConfigurationElementCollection(_configuration, (XmlElement)_schema.SelectSingleNode("collection"), Levels, () => Own(true));
        }

        /// <summary>
        /// Removes what this element's own level sets, so the levels above apply again.
        /// </summary>
        public void Delete()
        {
            XmlElement own = Own(false);
            if (own != null)
            {
                own.ParentNode.RemoveChild(own);
            }
        }
    }

    public sealed class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(Configuration configuration, XmlElement schema, List<string> levels, string path)
            : base(configuration, schema, levels, path, null)
        {
        }
    }

    public sealed class ConfigurationElementSchema
    {
        internal ConfigurationElementSchema(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public sealed class ConfigurationAttribute
    {
        private readonly Action _delete;

        internal ConfigurationAttribute(string name, object value, Action delete)
        {
            Name = name;
            Value = value;
            _delete = delete;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Value can only be read here, while in Microsoft.Web.Administration it also has a setter.
        /// </summary>
        public object Value { get; private set; }

        public void Delete()
        {
            _delete();
        }
    }

    /// <summary>
    /// The entries of every level, the server level's first; new ones are added at the owner's own
    /// level.
    /// </summary>
    public sealed class ConfigurationElementCollection : IEnumerable<ConfigurationElement>
    {
        private readonly Configuration _configuration;
        private readonly XmlElement _schema;
        private readonly List<ConfigurationElement> _entries = new List<ConfigurationElement>();
        private readonly Func<XmlElement> _own;

        internal ConfigurationElementCollection(Configuration configuration, XmlElement schema, IEnumerable<XmlElement> levels, Func<XmlElement> own)
        {
            _configuration = configuration;
            _schema = schema;
            _own = own;
            foreach (XmlElement level in levels)
            {
                foreach (XmlNode node in level.ChildNodes)
                {
                    if (node.Name == schema.GetAttribute("addElement"))
                    {
                        _entries.Add(new ConfigurationElement(configuration, schema, null, null, (XmlElement)node));
                    }
                }
            }
        }

        public ConfigurationElement CreateElement()
        {
            return new ConfigurationElement(_configuration, _schema, null, null, _configuration.Document.CreateElement(_schema.GetAttribute("addElement")));
        }

        /// <summary>
        /// An entry whose unique keys match an entry already there makes the commit fail.
        /// </summary>
        public void Add(ConfigurationElement element)
        {
            foreach (XmlElement key in _schema.SelectNodes("attribute[@isUniqueKey='true']"))
            {
                string name = key.GetAttribute("name");
                _configuration.HasDuplicate |= _entries.Exists(e => string.Equals(e.Entry.GetAttribute(name), element.Entry.GetAttribute(name), StringComparison.OrdinalIgnoreCase));
            }
            _own().AppendChild(element.Entry);
            _entries.Add(element);
        }

        public IEnumerator<ConfigurationElement> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
