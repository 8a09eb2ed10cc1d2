// Stand-in for the web server's configuration system (applicationHost.config), compiled into the
// program: the entries of a collection element (the children named by the schema's addElement,
// from each level in turn; <clear/> drops those above it, <remove key=.../> one of them; read at a
// level alone, <clear/> and <remove> are entries too) and the other child elements of an element.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Interop.MetadataAccess;

namespace AppHostAdmin
{
    internal class ElementCollection : Elements2.IElementCollection
    {
        private const int AlreadyExists = unchecked((int)0x800700B7);
        private readonly ConfigElement _owner;

        internal ElementCollection(ConfigElement owner)
        {
            _owner = owner;
        }

        private List<ConfigElement> Entries
        {
            get
            {
                List<ConfigElement> entries = new List<ConfigElement>();
                if (_owner.Schema == null)
                {
                    return entries;
                }
                foreach (XmlElement level in _owner.Levels)
                {
                    foreach (XmlElement child in level.ChildNodes.OfType<XmlElement>())
                    {
                        SchemaNode schema;
                        if (_owner.LevelAlone && (child.Name == "clear" || child.Name == "remove"))
                        {
                            entries.Add(new ConfigElement(_owner.Manager, child.Name, SchemaOf(child.Name), new List<XmlElement>(), child, null));
                        }
                        else if (child.Name == "clear")
                        {
                            entries.Clear();
                        }
                        else if (child.Name == "remove")
                        {
                            entries.RemoveAll(entry => entry.Schema.UniqueKeys.Any(key => child.HasAttribute(key) && Matches(entry, key, child.GetAttribute(key))));
                        }
                        else if (_owner.Schema.Items.TryGetValue(child.Name, out schema))
                        {
                            entries.Add(new ConfigElement(_owner.Manager, child.Name, schema, new List<XmlElement>(), child, null));
                        }
                    }
                }
                return entries;
            }
        }

        /// <summary>
        /// The schema of an entry of that name: a remove element is keyed as the entries are, clear has none.
        /// </summary>
        private SchemaNode SchemaOf(string name)
        {
            SchemaNode schema;
            _owner.Schema.Items.TryGetValue(name == "remove" ? _owner.Schema.Items.Keys.First() : name, out schema);
            return schema;
        }

        private static bool Matches(ConfigElement entry, string key, string value)
        {
            return string.Equals(new Property(entry, key).Kind, value, StringComparison.OrdinalIgnoreCase);
        }

        public uint Count
        {
            get { return (uint)Entries.Count; }
        }

        public ConfigurationElement2 this[object index]
        {
            get { return Entries[Convert.ToInt32(index)]; }
        }

        /// <summary>
        /// Adds an entry made by CreateNewElement at the position among the entries of the
        /// owner's own level (-1: at the end). An entry whose unique key another entry has already
        /// throws a COMException with HRESULT 0x800700B7.
        /// </summary>
        public void AddElement(ConfigurationElement2 element, int position)
        {
            ConfigElement entry = (ConfigElement)element;
            foreach (string key in _owner.Schema.Items.ContainsKey(entry.NodeName) ? entry.Schema.UniqueKeys : Enumerable.Empty<string>())
            {
                string value = new Property(entry, key).Kind;
                if (value.Length > 0 && Entries.Any(existing => _owner.Schema.Items.ContainsKey(existing.NodeName) && Matches(existing, key, value)))
                {
                    throw new COMException("Cannot add duplicate collection entry of type '" + entry.NodeName + "' with unique key attribute '" + key + "' set to '" + value + "'", AlreadyExists);
                }
            }
            XmlElement own = _owner.Own;
            List<XmlElement> ownEntries = own.ChildNodes.OfType<XmlElement>().Where(child => _owner.Schema.Items.ContainsKey(child.Name)).ToList();
            if (position >= 0 && position < ownEntries.Count)
            {
                own.InsertBefore(entry.Own, ownEntries[position]);
            }
            else
            {
                own.AppendChild(entry.Own);
            }
        }

        /// <summary>
        /// An entry of the owner's own level leaves it; an inherited one is removed at that level
        /// by a remove element of its key, the levels above staying as they are.
        /// </summary>
        public void DeleteElement(object index)
        {
            ConfigElement entry = Entries[Convert.ToInt32(index)];
            if (entry.Own.ParentNode == _owner.OwnIfAny)
            {
                entry.Own.ParentNode.RemoveChild(entry.Own);
                return;
            }
            XmlElement remove = (XmlElement)_owner.Own.AppendChild(_owner.Manager.Document.CreateElement("remove"));
            foreach (string key in entry.Schema.UniqueKeys)
            {
                remove.SetAttribute(key, new Property(entry, key).Kind);
            }
        }

        public void Clear()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A new entry of the collection, not yet in it: the element name is the schema's
        /// addElement (the first, when none is given).
        /// </summary>
        public ConfigurationElement2 CreateNewElement(string elementName)
        {
            string name = string.IsNullOrEmpty(elementName) ? _owner.Schema.Items.Keys.First() : elementName;
            XmlElement element = _owner.Manager.Document.CreateElement(name);
            return new ConfigElement(_owner.Manager, name, SchemaOf(name), new List<XmlElement>(), element, null);
        }

        public ElementSchemas.IElementSchema Schema
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// The child elements of an element that are not entries of its collection, by name.
    /// </summary>
    internal class ChildElements : Interop.Metabase.IMetabaseItem
    {
        private readonly ConfigElement _owner;

        internal ChildElements(ConfigElement owner)
        {
            _owner = owner;
        }

        private string[] Names
        {
            get
            {
                return _owner.Levels.SelectMany(level => level.ChildNodes.OfType<XmlElement>()).Select(child => child.Name)
                    .Where(name => name != "clear" && name != "remove" && (_owner.Schema == null || !_owner.Schema.Items.ContainsKey(name))).Distinct().ToArray();
            }
        }

        public uint Count
        {
            get { return (uint)Names.Length; }
        }

        public ConfigurationElement2 this[object index]
        {
            get { return _owner.GetElementByName(index as string ?? Names[Convert.ToInt32(index)]); }
        }
    }
}
