/*
 * Stores last-used parameter values as a settings collection keyed by parameter name and backed by
 * lastValuesUsed.xml. Each entry holds a name, a value and optional provider settings; loading
 * rebuilds ProviderSettings from the first child element of each parameter element, and saving
 * writes that element back with the path and every component that has a value as attributes.
 * SetEntryValue updates in place or adds, and TryGetValue reduces a lookup to the value alone.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using Deployment.Settings;
using it;
using mf;
using WebDeployment.Store;
using wp;

namespace sh
{
    /// <summary>
    /// The parameter values last used for an application (or for one host of it), in
    /// lastValuesUsed.xml: each value with the provider settings it stands for, written as a
    /// provider element (its path and settings as attributes), as a manifest entry is.
    /// </summary>
    internal class WebConfigFile : SettingsCollectionBase<ParameterEntry>
    {
        public WebConfigFile(ParameterStore store, string directory)
            : base(store, directory, "lastValuesUsed.xml")
        {
        }

        protected override string GetKey(ParameterEntry item)
        {
            return item.Name;
        }

        public bool TryGetItem(string name, out ParameterEntry entry)
        {
            entry = null;
            // Set first because a ref argument must be definitely assigned.
            return TryGetValue(name, ref entry);
        }

        public bool TryGetValue(string name, out string value)
        {
            ParameterEntry entry;
            value = TryGetItem(name, out entry) ? entry.Value : null;
            // Success is judged by the entry, so a found entry whose value is null still returns
            // true.
            return entry != null;
        }

        public void RemoveEntry(ParameterEntry entry)
        {
            Remove(entry);
        }

        /// <summary>
        /// Sets the value of the entry of that name, added without settings when there is none.
        /// </summary>
        public void SetEntryValue(string name, string value)
        {
            ParameterEntry entry;
            if (TryGetItem(name, out entry))
            {
                entry.Value = value;
                // The entry is changed in place, so the collection is told of the change through
                // SetChanged.
                SetChanged();
            }
            else
            {
                Add(new ParameterEntry(name, value));
            }
        }

        protected override void LoadFromFile(XPathNavigator navigator, string path)
        {
            // Moves from the document root to the root element, whose children are the parameter
            // elements.
            navigator.MoveToFirstChild();
            for (bool more = navigator.MoveToFirstChild(); more; more = navigator.MoveToNext())
            {
                if (navigator.NodeType != XPathNodeType.Element)
                {
                    continue;
                }
                ProviderSettings settings = null;
                XPathNavigator provider = navigator.Clone();
                // Only the first element child is read as provider settings; the break ends the
                // scan after it.
                for (bool child = provider.MoveToFirstChild(); child; child = provider.MoveToNext())
                {
                    if (provider.NodeType == XPathNodeType.Element)
                    {
                        // The element's name gives the provider kind, as LoadDocument writes it
                        // from ProviderKind.Name.
                        settings = new ProviderSettings(provider.Name);
                        for (bool attribute = provider.MoveToFirstAttribute(); attribute; attribute = provider.MoveToNextAttribute())
                        {
                            if (provider.Name == "path")
                            {
                                settings.Path = provider.Value;
                            }
                            else
                            {
                                // Every attribute other than path sets the component of that name.
                                settings.Components[provider.Name].Value = provider.Value;
                            }
                        }
                        break;
                    }
                }
                // GetAttribute returns an empty string for a missing attribute, so a value saved
                // from null loads back as empty.
                Add(new ParameterEntry(navigator.GetAttribute("name", string.Empty), navigator.GetAttribute("value", string.Empty), settings));
            }
        }

        protected override void LoadDocument(XmlDocument document, ParameterStore store)
        {
            XmlElement root = document.CreateElement("lastValuesUsed");
            foreach (ParameterEntry entry in this)
            {
                XmlElement element = document.CreateElement("parameter");
                element.SetAttribute("name", entry.Name);
                element.SetAttribute("value", entry.Value ?? string.Empty);
                if (entry.Settings != null)
                {
                    XmlElement provider = document.CreateElement(entry.Settings.ProviderKind.Name);
                    provider.SetAttribute("path", entry.Settings.Path ?? string.Empty);
                    foreach (ComponentSetting component in entry.Settings.Components)
                    {
                        // Components without a value are left out, so loading sets only the
                        // components that had one.
                        if (component.Value != null)
                        {
                            provider.SetAttribute(component.Name, component.Value.ToString());
                        }
                    }
                    element.AppendChild(provider);
                }
                root.AppendChild(element);
            }
            document.AppendChild(root);
        }
    }
}
