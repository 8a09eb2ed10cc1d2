namespace Discovery
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.XPath;
    using Deployment.Providers;
    using Deployment.Providers.DeploymentProvider;
    using Deployment.Resources;
    using Deployment.Settings;

    /// <summary>
    /// Represents the set of resources that belong to some package.
    /// 
    /// Reads the resources from a discovery document and gives access to them.
    /// </summary>
    internal class DiscoveryResources : IEnumerable<ProviderInfo>
    {
        /// <summary>
        /// Index returned when a resource is not found.
        /// </summary>
        private const int NotFoundIndex = -1;

        /// <summary>
        /// Root node of a discovery.xml file, aka the package structure.
        /// </summary>
        private const string DiscoveryElementName = "discovery";

        /// <summary>
        /// XML node representing a resource.
        /// </summary>
        private const string ResourceElementName = "resource";

        /// <summary>
        /// Lookup of the parameters of all resources.
        /// </summary>
        private Dictionary<string, string> paramLookup;

        /// <summary>
        /// The source url.
        /// </summary>
        private string sourceUrl;

        /// <summary>
        /// The event publisher.
        /// </summary>
        private pb.ConfigFileTransaction eventPublisher;

        /// <summary>
        /// List of resources that belong to some package.
        /// </summary>
        private List<ProviderInfo> resources;

        /// <summary>
        /// Creates an empty resource set.
        /// </summary>
        /// <param name="provider">The event publisher.</param>
        internal DiscoveryResources(pb.ConfigFileTransaction provider)
        {
            this.eventPublisher = provider;
            this.resources = new List<ProviderInfo>();
        }

        /// <summary>
        /// Marks the discovery entries whose mode matches the given options.
        /// </summary>
        internal void MarkResourcesWithFlag(vr.DeployOptions bootstrap)
        {
            // Flags are combined with a bitwise AND, so any shared bit marks the entry.
            foreach (var item in this.ResourcesOf<DatabaseDiscovery.DiscoveryEntry>())
            {
                if ((item.DiscoveryMode & bootstrap) != 0)
                {
                    item.IgnoreSource = true;
                }
            }
        }

        /// <summary>
        /// Creates the resource set from a discovery document.
        /// </summary>
        /// <param name="s">Stream containing a discovery.xml file.</param>
        internal DiscoveryResources(Stream s)
        {
            XmlDocument doc = new XmlDocument();
            // Clearing the resolver, together with the reader settings, stops external entities
            // from being resolved while the document loads.
            doc.XmlResolver = null;
            try
            {
                using (XmlReader docReader = XmlReader.Create(s, XmlUtilities.XmlHelper.CreateSafeReaderSettings()))
                {
                    doc.Load(docReader);
                }
            }
            catch (Exception except)
            {
                // Any load failure, parse errors included, is wrapped in the same error.
                throw new Deployment2.DeploymentErrorException(Keys.KeyCode.DbgCouldNotLoadDocument, except, StringResources.FailedToLoadDiscoveryFeed);
            }

            this.resources = new List<ProviderInfo>();

            XPathNavigator root = ((XmlNode)doc).CreateNavigator();
            // The first child of the document node has to be the "discovery" element. A leading
            // comment or processing instruction fails this check.
            root.MoveToFirstChild();

            if (root.Name != "discovery")
            {
                throw new en.ConfigFormatException(root, "discovery.xml", StringResources.ExpectingElement, "discovery");
            }

            // Only element children are checked. Text and comments are skipped, and any element
            // other than "resource" throws.
            bool hasAttr = root.MoveToFirstChild();
            while (hasAttr)
            {
                if (root.NodeType == XPathNodeType.Element)
                {
                    if (root.Name == "resource")
                    {
                        string type = root.GetAttribute("type", string.Empty);
                        string deploymentProvider = root.GetAttribute("deploymentProvider", string.Empty);
                        zs.ResourceType resourceType;
                        try
                        {
                            // The type attribute is matched case-insensitively. An unknown or
                            // missing type throws. A known type without a branch below adds
                            // nothing.
                            resourceType = (zs.ResourceType)Enum.Parse(typeof(zs.ResourceType), type, true);
                        }
                        catch (ArgumentException)
                        {
                            throw new en.ConfigFormatException(root, "discovery.xml", StringResources.UnexpectedEntryType, type);
                        }

                        if (resourceType == zs.ResourceType.Dir)
                        {
                            resources.Add(new g.FileResource(root));
                        }
                        else if (resourceType == zs.ResourceType.File)
                        {
                            resources.Add(new ParameterItems.ParameterItem(root));
                        }
                        else if (resourceType == zs.ResourceType.PackageFile)
                        {
                            // A package file becomes a database entry or a provider argument,
                            // depending on its deploymentProvider attribute.
                            if (ip.DeploymentProviderRegistry.IsDatabaseProvider(deploymentProvider))
                            {
                                resources.Add(new DatabaseDiscovery.DiscoveryEntry(root));
                            }
                            else
                            {
                                resources.Add(new DeploymentProviderArgument(root));
                            }
                        }

                        // Moves the navigator back to the resource element in case a resource
                        // constructor left it on a child. MoveToNext then continues among the
                        // siblings.
                        if (!string.Equals(root.Name, "resource", StringComparison.OrdinalIgnoreCase))
                        {
                            root.MoveToParent();
                        }
                    }
                    else
                    {
                        throw new en.ConfigFormatException(root, "discovery.xml", StringResources.UnexpectedElement, root.Name);
                    }
                }

                hasAttr = root.MoveToNext();
            }
        }

        /// <summary>
        /// Enumerable entity
        /// </summary>
        /// <returns>IEnumeratble</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.resources.GetEnumerator();
        }

        /// <summary>
        /// Replaces the resource of the same name, if there is one.
        /// </summary>
        /// <param name="type">Resource.</param>
        internal void ReplaceResource(ProviderInfo type)
        {
            // Replaces only the first case-insensitive name match. If nothing matches, the set is
            // unchanged.
            for (int i = 0; i < this.resources.Count; i++)
            {
                if (string.Equals(this.resources[i].Name, type.Name, StringComparison.OrdinalIgnoreCase))
                {
                    this.resources[i] = type;
                    return;
                }
            }
        }

        /// <summary>
        /// Adds a resource into the set, if it is not there already.
        /// </summary>
        /// <param name="type">Resource.</param>
        internal void AddIfMissing(ProviderInfo type)
        {
            if (this.IndexOfResource(type) < 0)
            {
                this.resources.Add(type);
            }
        }

        /// <summary>
        /// Removes a resource from the set, if it is found.
        /// </summary>
        /// <param name="toRemove">Resource.</param>
        internal void RemoveResource(ProviderInfo toRemove)
        {
            int objId = this.IndexOfResource(toRemove);
            if (objId > -1)
            {
                this.resources.RemoveAt(objId);
            }
        }

        /// <summary>
        /// Finds a position in the Resource set for a given object
        /// </summary>
        /// <param name="target">Resource</param>
        /// <returns>Integer value corresponding to the index value of a Resource in the set</returns>
        internal int IndexOfResource(ProviderInfo target)
        {
            for (int i = 0; i < this.resources.Count; i++)
            {
                // A match needs the same Settings instance (reference equality) as well as
                // IsEqual.
                if (target.Settings == this.resources[i].Settings && this.resources[i].IsEqual(target))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets an enumerator over the resources.
        /// </summary>
        /// <returns>IEnumerable</returns>
        public IEnumerator<ProviderInfo> GetEnumerator()
        {
            return this.resources.GetEnumerator();
        }

        /// <summary>
        /// Finds the settings of a resource matching the given path and key.
        /// </summary>
        /// <param name="resName">Path to the resource.</param>
        /// <param name="key">Key element name of the Resource.</param>
        /// <param name="store">Settings of the matching resource.</param>
        /// <param name="extractIndex">Parameter name of the matching resource.</param>
        /// <returns>Boolean value indicating if a result was obtained.</returns>
        internal bool TryFindResource(string resName, string key, out ProviderSettings store, out string extractIndex)
        {
            foreach (DeploymentProviderArgument storeGet in this.ResourcesOf<DeploymentProviderArgument>())
            {
                if (storeGet.TryGetParamValue(this.eventPublisher, out store))
                {
                    // Matches on provider path alone when no key is given; otherwise the utility
                    // matches on path and key.
                    if ((string.Equals(store.ProviderKind.Name, resName, StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(key)) || DeployUtilities.ProviderUtilities.IsMatchingSource(store.ProviderKind.Name, store.Path, resName, key))
                    {
                        extractIndex = storeGet.ParamName;
                        return true;
                    }
                }
            }

            extractIndex = string.Empty;
            store = null;
            return false;
        }

        /// <summary>
        /// Gets the parameter name of a resource found in the set.
        /// </summary>
        /// <param name="resName">Path to the resource target.</param>
        /// <param name="key">Key element name of the Resource.</param>
        /// <returns>Parameter name, or an empty string</returns>
        public string GetResourcePath(string resName, string key)
        {
            string extractIndex;
            ProviderSettings store;
            bool valOut = this.TryFindResource(resName, key, out store, out extractIndex);
            if (valOut)
            {
                return extractIndex;
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets a component value for an existing Resource found in the set.
        /// </summary>
        /// <param name="resName">Path to the resource target.</param>
        /// <param name="key">Key element name of the Resource.</param>
        /// <param name="name">Component name.</param>
        /// <param name="value">Component value.</param>
        internal void SetResourceValue(string resName, string key, string name, string value)
        {
            ProviderSettings store;
            string extractIndex;
            bool valOut = this.TryFindResource(resName, key, out store, out extractIndex);

            if (valOut)
            {
                mf.ComponentSetting attr;
                // Only an existing component is changed. The edited entry is then republished
                // through the event publisher.
                if (store.Components.TryGetItem(name, out attr))
                {
                    store.Components[name].Value = value;
                    this.EventPublisher.ReplaceWebItem(new wp.ParameterEntry(extractIndex, store.Path, store));
                }
            }
        }

        /// <summary>
        /// The provider settings stored for the provider arguments, in order.
        /// </summary>
        internal IEnumerable<ProviderSettings> GetSettings()
        {
            foreach (DeploymentProviderArgument argument in this.ResourcesOf<DeploymentProviderArgument>())
            {
                ProviderSettings settings;
                if (argument.TryGetParamValue(this.eventPublisher, out settings))
                {
                    yield return settings;
                }
            }
        }

        /// <summary>
        /// Filters a collection of stored resources, given a type.
        /// </summary>
        /// <typeparam name="T">A resource type.</typeparam>
        /// <returns>The resources of the requested type.</returns>
        internal IEnumerable<T> ResourcesOf<T>() where T : ProviderInfo
        {
            foreach (var item in this.resources)
            {
                if (item is T)
                {
                    yield return (T)item;
                }
            }
        }

        /// <summary>
        /// Gets the total number of resources.
        /// </summary>
        internal int ResourceCount
        {
            get
            {
                return this.resources.Count;
            }
        }

        /// <summary>
        /// Gets the source url.
        /// </summary>
        internal string SourceUrl
        {
            get
            {
                // An empty result is not cached, so the search runs again on every read until it
                // finds something. When several arguments match, the last one wins.
                if (string.IsNullOrEmpty(this.sourceUrl))
                {
                    foreach (DeploymentProviderArgument item in this.ResourcesOf<DeploymentProviderArgument>())
                    {
                        if (item.ProviderKind == Limits.TimeoutLimit.SiteName)
                        {
                            this.sourceUrl = item.ParamName;
                        }
                    }
                }

                return this.sourceUrl;
            }
        }

        /// <summary>
        /// Obtains a resource by its name.
        /// </summary>
        /// <param name="resName">Resource name.</param>
        /// <returns></returns>
        internal ProviderInfo this[string resName]
        {
            get
            {
                foreach (ProviderInfo item in this)
                {
                    // Uses exact, case-sensitive comparison, unlike ReplaceResource.
                    if (item.Name == resName)
                    {
                        return item;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the event publisher.
        /// </summary>
        internal pb.ConfigFileTransaction EventPublisher
        {
            get
            {
                return this.eventPublisher;
            }
        }

        /// <summary>
        /// Obtains a resource based on its position in the Resources List.
        /// </summary>
        /// <param name="index">An integer value representing the item index.</param>
        /// <returns>A resource</returns>
        internal ProviderInfo this[int index]
        {
            get
            {
                return this.resources[index];
            }
        }

        /// <summary>
        /// Property returning a lookup of the parameters of all resources.
        /// </summary>
        internal Dictionary<string, string> ParamLookup
        {
            get
            {
                // Built once and then cached, so resources added or removed later are not
                // reflected.
                if (this.paramLookup == null)
                {
                    this.paramLookup = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (ProviderInfo item in this.ResourcesOf<ProviderInfo>())
                    {
                        foreach (string line in item.GetParamList())
                        {
                            this.paramLookup[line] = line;
                        }
                    }
                }

                return this.paramLookup;
            }
        }
    }
}
