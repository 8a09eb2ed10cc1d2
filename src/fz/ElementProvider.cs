using System.Collections.Generic;
using aab;
using acp;
using ComMetadata;
using Deployment.Session;
using fy;
using Interop.MetadataAccess;
using ml;
using nb;
using pe;

namespace fz
{
    /// <summary>
    /// An element of the web server's configuration as a synced object (a site, an application,
    /// a virtual directory, a section, an element in it or an entry of a collection): its kind is
    /// the element's name, its attributes those the configuration sets, its children its child
    /// elements, then the entries of its collection. An entry of a collection is keyed by its
    /// first unique key attribute; another element has no key. Changes are written to the
    /// configuration when the sync commits.
    /// </summary>
    internal class ElementProvider : ProviderBase
    {
        private readonly ConfigurationHost _host;
        private readonly ConfigurationElement2 _parent;
        private readonly ConfigurationElement2 _element;
        private List<ProviderBase> _children;

        /// <summary>
        /// nested is true for the elements an element provider hands on, false for the one a
        /// provider names; both are synced alike.
        /// </summary>
        public ElementProvider(DeploymentContext context, bool nested, ConfigurationHost host, ConfigurationElement2 parent, ConfigurationElement2 element)
            : base(context)
        {
            _host = host;
            _parent = parent;
            _element = element;
        }

        public ConfigurationElement2 Element
        {
            get { return _element; }
        }

        /// <summary>
        /// The element's XML name (for a section, the last part of its path).
        /// </summary>
        public override string ProviderName
        {
            get { return _element.NodeName.Substring(_element.NodeName.LastIndexOf('/') + 1); }
        }

        private static IEnumerable<IComMetadata> PropertiesOf(ConfigurationElement2 element)
        {
            Interop.PropertyBag.IPropertyBag properties = element.Properties;
            for (int i = 0; i < properties.Count; i++)
            {
                yield return properties[i];
            }
        }

        private static bool Is(IComMetadata property, string metadata)
        {
            return (bool)property.GetMetadata(metadata);
        }

        private string KeyName
        {
            get
            {
                foreach (IComMetadata property in PropertiesOf(_element))
                {
                    if (Is(property, "isUniqueKey"))
                    {
                        return property.Name;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The source element this one stands for, where its provider names the element itself
        /// (appHostConfig="Site B" synced from "Site A"): it reports the source's unique keys
        /// (name, id), so that the two match. They are never written.
        /// </summary>
        internal SyncItem Counterpart { get; set; }

        private string ValueOf(IComMetadata property)
        {
            ConfigAttribute attribute;
            if (Counterpart != null && Is(property, "isUniqueKey") && Counterpart.Attributes.TryGetValue(property.Name, out attribute))
            {
                return attribute.GetValue<string>();
            }
            return property.Kind;
        }

        public override AttributeData CreateKeyAttributeData()
        {
            string key = KeyName;
            return key == null ? null : new AttributeData(key, ValueOf(_element.GetPropertyByName(key)), AttributeKind.Key);
        }

        public override void GetAttributes(AttributeWriter writer)
        {
            string key = KeyName;
            foreach (IComMetadata property in PropertiesOf(_element))
            {
                if (property.Name != key && Is(property, "isPresent"))
                {
                    writer.Add(new AttributeData(property.Name, ValueOf(property)));
                }
            }
        }

        public override IEnumerable<ProviderBase> GetChildProviders()
        {
            if (_children == null)
            {
                _children = new List<ProviderBase>();
                Interop.Metabase.IMetabaseItem elements = _element.Elements;
                for (int i = 0; i < elements.Count; i++)
                {
                    _children.Add(new ElementProvider(Context, true, _host, _element, elements[i]));
                }
                Elements2.IElementCollection entries = _element.OwnerNode;
                for (int i = 0; i < entries.Count; i++)
                {
                    _children.Add(new ElementProvider(Context, true, _host, _element, entries[i]));
                }
            }
            return _children;
        }

        /// <summary>
        /// A source with a key (or a clear) is a new entry of the collection, added with its unique
        /// keys set; another source is the child element of its name.
        /// </summary>
        public override ProviderBase AddChild(SyncItem source, int position, bool whatIf)
        {
            ConfigurationElement2 child;
            if (source.KeyAttribute == null && source.Name != "clear")
            {
                // A child element without a key is written anew: the one there goes first.
                if (!whatIf)
                {
                    _element.GetElementByName(source.Name).Clear();
                }
                child = _element.GetElementByName(source.Name);
            }
            else
            {
                child = _element.OwnerNode.CreateNewElement(source.Name);
                foreach (IComMetadata property in PropertiesOf(child))
                {
                    ConfigAttribute attribute;
                    if (Is(property, "isUniqueKey") && source.Attributes.TryGetValue(property.Name, out attribute))
                    {
                        property.Value = attribute.GetValue<string>();
                    }
                }
                if (!whatIf)
                {
                    _element.OwnerNode.AddElement(child, position);
                    Context.ConnectionState.Add(_host);
                }
            }
            _children = null;
            return new ElementProvider(Context, true, _host, _element, child);
        }

        public override void Add(SyncItem source, bool whatIf)
        {
            Update(source, whatIf);
        }

        /// <summary>
        /// Sets the source's attributes but the unique keys, which name the element, and clears
        /// those the source does not set.
        /// </summary>
        public override void Update(SyncItem source, bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
            foreach (ConfigAttribute attribute in source.Attributes)
            {
                IComMetadata property = _element.GetPropertyByName(attribute.Name);
                if (!Is(property, "isUniqueKey"))
                {
                    property.Value = attribute.GetValue<string>();
                }
            }
            foreach (IComMetadata property in PropertiesOf(_element))
            {
                ConfigAttribute attribute;
                if (!Is(property, "isUniqueKey") && Is(property, "isPresent") && !source.Attributes.TryGetValue(property.Name, out attribute))
                {
                    property.Clear();
                }
            }
            Context.ConnectionState.Add(_host);
        }

        /// <summary>
        /// An entry leaves its collection; another element loses what its level sets.
        /// </summary>
        public override void Delete(bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
            string key = KeyName;
            if (key == null || _parent == null)
            {
                _element.Clear();
            }
            else
            {
                Elements2.IElementCollection entries = _parent.OwnerNode;
                string value = _element.GetPropertyByName(key).Kind;
                for (int i = 0; i < entries.Count; i++)
                {
                    if (entries[i].NodeName == _element.NodeName && string.Equals(entries[i].GetPropertyByName(key).Kind, value, System.StringComparison.OrdinalIgnoreCase))
                    {
                        entries.DeleteElement(i);
                        break;
                    }
                }
            }
            Context.ConnectionState.Add(_host);
        }
    }
}
