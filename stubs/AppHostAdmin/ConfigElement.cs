// Stand-in for the web server's configuration system (applicationHost.config), compiled into the
// program: one element of the configuration (a section, an element in it or a collection entry).
// It reads its attributes merged over the levels it inherits from and writes to its own XML
// element, which is made when first written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Interop.MetadataAccess;

namespace AppHostAdmin
{
    internal class ConfigElement : ConfigurationElement2
    {
        internal readonly AdminManager Manager;
        internal readonly SchemaNode Schema;
        private readonly string _name;
        private readonly List<XmlElement> _inherited;
        private XmlElement _own;
        private readonly Func<XmlElement> _create;

        /// <summary>
        /// Read at its own level alone (a location's section): its collections list their clear
        /// and remove elements too.
        /// </summary>
        internal bool LevelAlone;

        internal ConfigElement(AdminManager manager, string name, SchemaNode schema, List<XmlElement> inherited, XmlElement own, Func<XmlElement> create)
        {
            Manager = manager;
            _name = name;
            Schema = schema;
            _inherited = inherited;
            _own = own;
            _create = create;
        }

        /// <summary>
        /// The element's own XML element, made (with the levels above it) when first needed.
        /// </summary>
        internal XmlElement Own
        {
            get { return _own ?? (_own = _create()); }
        }

        internal XmlElement OwnIfAny
        {
            get { return _own; }
        }

        /// <summary>
        /// The XML elements it reads from: the inherited ones, outermost first, then its own.
        /// </summary>
        internal IEnumerable<XmlElement> Levels
        {
            get { return _own == null ? _inherited : _inherited.Concat(new[] { _own }); }
        }

        public string NodeName
        {
            get { return _name; }
        }

        public Elements2.IElementCollection OwnerNode
        {
            get { return new ElementCollection(this); }
        }

        public Interop.PropertyBag.IPropertyBag Properties
        {
            get { return new PropertyBag(this); }
        }

        public Interop.Metabase.IMetabaseItem Elements
        {
            get { return new ChildElements(this); }
        }

        /// <summary>
        /// configSource: the file the element is kept in, or null; overrideMode: that of the
        /// location the element is in (Inherit when it names none).
        /// </summary>
        public object GetMetadata(string metadataType)
        {
            if (metadataType == "configSource")
            {
                return _own == null || !_own.HasAttribute("configSource") ? null : _own.GetAttribute("configSource");
            }
            if (metadataType == "overrideMode")
            {
                XmlElement location = LocationOf(_own);
                return location == null || !location.HasAttribute("overrideMode") ? "Inherit" : location.GetAttribute("overrideMode");
            }
            return null;
        }

        public void SetMetadata(string metadataType, object value)
        {
            if (metadataType != "overrideMode")
            {
                throw new NotImplementedException(metadataType);
            }
            XmlElement location = LocationOf(Own);
            if (location != null && Convert.ToString(value) == "Inherit")
            {
                location.RemoveAttribute("overrideMode");
            }
            else if (location != null)
            {
                location.SetAttribute("overrideMode", Convert.ToString(value));
            }
        }

        private static XmlElement LocationOf(XmlElement element)
        {
            for (XmlNode node = element; node != null; node = node.ParentNode)
            {
                if (node.Name == "location")
                {
                    return (XmlElement)node;
                }
            }
            return null;
        }

        public Schemas.IElementMetadata Attributes
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The child element of that name, read from the same child of each level.
        /// </summary>
        public ConfigurationElement2 GetElementByName(string elementName)
        {
            List<XmlElement> inherited = _inherited.Select(level => level[elementName]).Where(child => child != null).ToList();
            SchemaNode schema = null;
            if (Schema != null)
            {
                Schema.Elements.TryGetValue(elementName, out schema);
            }
            return new ConfigElement(Manager, elementName, schema, inherited, _own == null ? null : _own[elementName],
                () => Own[elementName] ?? (XmlElement)Own.AppendChild(Own.OwnerDocument.CreateElement(elementName))) { LevelAlone = LevelAlone };
        }

        public ComMetadata.IComMetadata GetPropertyByName(string propertyName)
        {
            return new Property(this, propertyName);
        }

        /// <summary>
        /// Removes what its own level sets, so that it reads as inherited.
        /// </summary>
        public void Clear()
        {
            if (_own != null && _own.ParentNode != null)
            {
                _own.ParentNode.RemoveChild(_own);
            }
            _own = null;
        }

        public Elements.IElementCollection ParentNode
        {
            get { throw new NotImplementedException(); }
        }
    }
}
