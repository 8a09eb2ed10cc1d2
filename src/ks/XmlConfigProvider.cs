using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Deployment.Session;
using Deployment.Settings;
using DeploymentProviders;
using Providers4;
using XmlUtilities;

namespace ks
{
    /// <summary>
    /// A manifest: a virtual object whose children are the objects its entries name, each a
    /// provider with its path and settings. The registry wraps every provider given on the
    /// command line in one of these, so that both sides of a sync are manifests of one entry.
    /// The manifest exists when all its entries do.
    /// </summary>
    internal class XmlConfigProvider : acp.ProviderBase
    {
        private readonly string _name;
        private readonly List<ProviderEntry> _entries;
        private List<acp.ProviderBase> _children;

        internal XmlConfigProvider(ProviderInfo info, DeploymentContext context, string name, List<ProviderEntry> entries)
            : base(info, context)
        {
            _name = name;
            _entries = entries;
        }

        /// <summary>
        /// Reads the entries of a manifest element: each child element names a provider, its path
        /// attribute the path, and its other attributes the provider's settings.
        /// </summary>
        internal XmlConfigProvider(ProviderInfo info, DeploymentContext context, XPathNavigator manifest, string name)
            : this(info, context, name, new List<ProviderEntry>())
        {
            XPathNavigator entry = manifest.Clone();
            for (bool more = entry.MoveToFirstChild(); more; more = entry.MoveToNext())
            {
                if (entry.NodeType != XPathNodeType.Element)
                {
                    continue;
                }
                ProviderSettings settings = new ProviderSettings(entry.LocalName);
                settings.Path = entry.GetAttribute("path", string.Empty);
                XPathNavigator attribute = entry.Clone();
                for (bool moreAttributes = attribute.MoveToFirstAttribute(); moreAttributes; moreAttributes = attribute.MoveToNextAttribute())
                {
                    if (attribute.LocalName != "path")
                    {
                        settings.Components[attribute.LocalName].Value = attribute.Value;
                    }
                }
                _entries.Add(new ProviderEntry(settings, "Child" + (_entries.Count + 1)));
            }
        }

        public override string ProviderName
        {
            get { return _name; }
        }

        /// <summary>
        /// In delete mode the destination's entries are deleted rather than synced.
        /// </summary>
        internal bool DeleteMode { get; set; }

        /// <summary>
        /// The entries of the manifest, each a provider's settings under its name.
        /// </summary>
        internal IEnumerable<ProviderEntry> Entries
        {
            get { return _entries; }
        }

        public override IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            if (_children == null)
            {
                // Kept only when every entry's object could be made, so a failure is met again.
                List<acp.ProviderBase> children = new List<acp.ProviderBase>();
                foreach (ProviderEntry entry in _entries)
                {
                    ProviderInfo info = new ProviderInfo(entry.Provider);
                    children.Add(info.Application.CreateProvider(info, Context));
                }
                _children = children;
            }
            return _children;
        }

        /// <summary>
        /// Adds an entry after the others, named by its place ("Child1", "Child2" ...), and returns
        /// its object.
        /// </summary>
        internal acp.ProviderBase AddEntry(ProviderSettings settings)
        {
            GetChildProviders();
            _entries.Add(new ProviderEntry(settings, "Child" + (_entries.Count + 1)));
            ProviderInfo info = new ProviderInfo(settings);
            acp.ProviderBase child = info.Application.CreateProvider(info, Context);
            _children.Add(child);
            return child;
        }

        /// <summary>
        /// The path of an entry's object below the manifest: the entry's name ("Child1",
        /// "Child2" ...), so that entries of the same kind are told apart when two manifests are
        /// synced.
        /// </summary>
        internal string GetEntryPath(acp.ProviderBase child)
        {
            return _entries[_children.IndexOf(child)].Name;
        }

        /// <summary>
        /// Whether the provider makes a manifest of its own inside the registry's wrapper (a
        /// declared provider, or one built from a fixed manifest such as webServer), whose stored
        /// entries a reader names by their place as GetEntryPath does.
        /// </summary>
        internal static bool IsManifest(ProviderInfo info)
        {
            return info != null && (info.Application is sm.ProviderXmlDefinition || info.Application is App.XmlProviders.XmlProviderBase);
        }

        /// <summary>
        /// Reports the first entry that cannot be read, which makes the manifest not exist.
        /// </summary>
        public override void GetAttributes(aab.AttributeWriter writer)
        {
            foreach (acp.ProviderBase child in GetChildProviders())
            {
                fy.SyncItem item = fy.SyncItem.Create(child, (fy.SyncItem)null);
                if (!item.Exists)
                {
                    writer.AddError(item.Error);
                    return;
                }
            }
        }

        /// <summary>
        /// Creates each entry that does not exist yet from the source manifest's entry in the same
        /// place.
        /// </summary>
        public override void Add(fy.SyncItem source, bool whatIf)
        {
            List<fy.SyncItem> sourceEntries = new List<fy.SyncItem>(source.GetChildren());
            int index = 0;
            foreach (acp.ProviderBase child in GetChildProviders())
            {
                if (index < sourceEntries.Count && !fy.SyncItem.Create(child, (fy.SyncItem)null).Exists)
                {
                    child.Add(sourceEntries[index], whatIf);
                }
                index++;
            }
        }

        /// <summary>
        /// Loads the manifest file at the path (or the manifest itself, given as XML) and returns
        /// its root element.
        /// </summary>
        internal static XPathNavigator CreateNavigator(string path)
        {
            using (TextReader streamReader = path.TrimStart().StartsWith("<") ? (TextReader)new StringReader(path) : new StreamReader(path))
            using (XmlReader reader = XmlReader.Create(streamReader, XmlHelper.CreateSafeReaderSettings()))
            {
                XPathNavigator navigator = new XPathDocument(reader).CreateNavigator();
                navigator.MoveToFirstChild();
                return navigator;
            }
        }
    }
}
