/*
 * Builds the set of link extensions. One provider per binding type from ProviderCatalog is created
 * and registered first. Then linkExtension elements under a configuration node switch those
 * providers on or off by name. Extensions are kept twice: in a list that fixes the enumeration
 * order, and in a dictionary for lookup by ProviderName ignoring case. AddExtension is the one
 * place that fills both, and configuration can only change DisableLink on providers already
 * loaded; it never adds one.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace App.Extensions.Links
{
    class LinkExtensionCollection : IEnumerable<SyncProviders.SyncProviderBase>
    {
        /// <summary>
        /// With a null navigator the collection holds only the catalog providers; otherwise the
        /// configuration is read after they exist, since ReadExtensions looks them up by name.
        /// </summary>
        internal LinkExtensionCollection(XPathNavigator xpathNavigator, string fileName)
            : this(true)
        {
            if (xpathNavigator != null)
            {
                // A clone is walked so that moving to the children leaves the caller's navigator
                // where it was.
                ReadExtensions(xpathNavigator.Clone(), fileName);
            }
        }

        List<SyncProviders.SyncProviderBase> extensions = new List<SyncProviders.SyncProviderBase>();
        /// <summary>
        /// Lookup ignores case, so "appPoolExtension" in configuration finds a provider named
        /// "AppPoolExtension".
        /// </summary>
        Dictionary<string, SyncProviders.SyncProviderBase> extensionsByName = new Dictionary<string, SyncProviders.SyncProviderBase>(StringComparer.OrdinalIgnoreCase);
        private LinkExtensionCollection(bool loadInbox)
        {
            if (loadInbox)
            {
                InitializeInbox();
            }
        }

        private void ReadExtensions(XPathNavigator xpathNavigator, string fileName)
        {
            bool hasChildNodes = xpathNavigator.MoveToFirstChild();
            while (hasChildNodes)
            {
                if (xpathNavigator.LocalName.Equals("linkExtension", StringComparison.OrdinalIgnoreCase))
                {
                    string name = xpathNavigator.GetAttribute("name", string.Empty);
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new en.ConfigFormatException(xpathNavigator, fileName, Deployment.Resources.StringResources.ExpectingAttribute, "name");
                    }
                    string isEnabled = xpathNavigator.GetAttribute("enabled", string.Empty);
                    bool isExtensionEnabled;
                    if (!string.IsNullOrEmpty(isEnabled))
                    {
                        // bool.TryParse accepts only true or false in any letter case, so
                        // enabled="0" or "yes" throws; enabled="false" on a loaded name sets its
                        // DisableLink to true.
                        if (!bool.TryParse(isEnabled, out isExtensionEnabled))
                        {
                            throw new en.ConfigFormatException(xpathNavigator, fileName, Deployment.Resources.StringResources.UnexpectedElement, (Object)"enabled");
                        }

                        SyncProviders.SyncProviderBase extension;
                        // A name matching no loaded provider is passed over without error.
                        if (this.TryGetExtension(name, out extension))
                        {
                            extension.DisableLink = !isExtensionEnabled;
                        }
                    }
                    else
                    {
                        isExtensionEnabled = true;
                    }
                }
                else if (XmlUtilities.XmlHelper.IsContentNode(xpathNavigator))
                {
                    throw new en.ConfigFormatException(xpathNavigator, fileName, Deployment.Resources.StringResources.UnexpectedElement, (Object)xpathNavigator.LocalName);
                }
                hasChildNodes = xpathNavigator.MoveToNext();
            }
        }

        #region IEnumerable<ExtensionEntry> Members

        public IEnumerator<SyncProviders.SyncProviderBase> GetEnumerator()
        {
            return this.extensions.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.extensions.GetEnumerator();
        }

        #endregion

        public bool TryGetExtension(string name, out SyncProviders.SyncProviderBase value)
        {
            return this.extensionsByName.TryGetValue(name, out value);
        }

        internal void AddExtension(SyncProviders.SyncProviderBase extension)
        {
            if (extension == null)
            {
                throw new ArgumentNullException("extension");
            }

            // Dictionary.Add throws on a name already present, ignoring case, before the list is
            // touched, so the list and the dictionary stay in step.
            this.extensionsByName.Add(extension.ProviderName, extension);
            this.extensions.Add(extension);
        }

        private void InitializeInbox()
        {
            foreach (Type type in Plugins.Providers.ProviderCatalog.BindingTypes)
            {
                SyncProviders.SyncProviderBase extension = SyncProviders.SyncProviderBase.CreateProvider(type);
                this.AddExtension(extension);
            }
        }
    }
}
