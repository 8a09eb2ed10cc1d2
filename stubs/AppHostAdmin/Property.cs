// Stand-in for the web server's configuration system (applicationHost.config), compiled into the
// program: one attribute of a configuration element. Its text is the element's own value, else
// the nearest inherited one, else the schema's defaultValue; its value is that text typed by
// the schema (bool, uint, int, int64, else string).
using System;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace AppHostAdmin
{
    internal class Property : ComMetadata.IComMetadata
    {
        private readonly ConfigElement _element;
        private readonly string _name;

        internal Property(ConfigElement element, string name)
        {
            _element = element;
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Kind
        {
            get
            {
                XmlElement level = _element.Levels.LastOrDefault(l => l.HasAttribute(_name));
                if (level != null)
                {
                    return level.GetAttribute(_name);
                }
                XmlElement definition = Definition;
                return definition == null ? string.Empty : definition.GetAttribute("defaultValue");
            }
        }

        private XmlElement Definition
        {
            get { return _element.Schema == null ? null : _element.Schema.GetAttribute(_name); }
        }

        public object Value
        {
            get
            {
                string text = Kind;
                switch (Definition == null ? "string" : Definition.GetAttribute("type"))
                {
                    case "bool":
                        return text.Length > 0 && bool.Parse(text);
                    case "uint":
                        return text.Length == 0 ? 0u : uint.Parse(text, CultureInfo.InvariantCulture);
                    case "int":
                        return text.Length == 0 ? 0 : int.Parse(text, CultureInfo.InvariantCulture);
                    case "int64":
                        return text.Length == 0 ? 0L : long.Parse(text, CultureInfo.InvariantCulture);
                    default:
                        return text;
                }
            }
            set
            {
                if (value == null)
                {
                    Clear();
                    return;
                }
                string text = value is bool ? ((bool)value ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
                _element.Own.SetAttribute(_name, text);
            }
        }

        public void Clear()
        {
            if (_element.OwnIfAny != null)
            {
                _element.OwnIfAny.RemoveAttribute(_name);
            }
        }

        public sf.IMetadataSource Source
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// isPresent: whether the configuration sets the attribute (at its level or above);
        /// isUniqueKey: whether the schema makes it a key of its collection.
        /// </summary>
        public object GetMetadata(string name)
        {
            if (name == "isPresent")
            {
                return _element.Levels.Any(l => l.HasAttribute(_name));
            }
            if (name == "isUniqueKey")
            {
                return Definition != null && Definition.GetAttribute("isUniqueKey") == "true";
            }
            return null;
        }

        public void SetMetadata(string name, object value)
        {
            throw new NotImplementedException();
        }

        public Metadata.IConfigItem Container
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// The attributes of a configuration element: the schema's, then those the file sets beyond
    /// them; by position or by name.
    /// </summary>
    internal class PropertyBag : Interop.PropertyBag.IPropertyBag
    {
        private readonly ConfigElement _element;

        internal PropertyBag(ConfigElement element)
        {
            _element = element;
        }

        internal string[] Names
        {
            get
            {
                var names = _element.Schema == null ? Enumerable.Empty<string>() : _element.Schema.Attributes.Select(a => a.GetAttribute("name"));
                var set = _element.Levels.SelectMany(l => l.Attributes.Cast<XmlAttribute>()).Select(a => a.Name).Where(n => !n.StartsWith("xmlns", StringComparison.Ordinal));
                return names.Concat(set).Distinct().ToArray();
            }
        }

        public uint Count
        {
            get { return (uint)Names.Length; }
        }

        public ComMetadata.IComMetadata this[object key]
        {
            get { return new Property(_element, key as string ?? Names[Convert.ToInt32(key)]); }
        }
    }
}
