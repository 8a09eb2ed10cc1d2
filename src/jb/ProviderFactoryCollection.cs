using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using Deployment.Resources;

namespace jb
{
    /// <summary>
    /// The provider factories by name, compared without case: those the provider catalog found
    /// in the program's assemblies and the manifests the settings file declares under
    /// providerFactories.
    /// </summary>
    internal class ProviderFactoryCollection : IEnumerable<yb.ProviderBase>
    {
        private readonly Dictionary<string, yb.ProviderBase> _factories = new Dictionary<string, yb.ProviderBase>(StringComparer.OrdinalIgnoreCase);

        internal ProviderFactoryCollection()
        {
            foreach (yb.ProviderBase factory in Plugins.Providers.ProviderCatalog.Providers)
            {
                _factories[factory.Name] = factory;
            }
        }

        /// <summary>
        /// Adds a declared manifest provider for each element of the section; a later declaration
        /// replaces an earlier one of the same name.
        /// </summary>
        internal void Initialize(XPathNavigator section, string configPath)
        {
            for (bool more = section.MoveToFirstChild(); more; more = section.MoveToNext(XPathNodeType.Element))
            {
                if (section.NodeType != XPathNodeType.Element)
                {
                    continue;
                }
                sm.ProviderXmlDefinition definition = new sm.ProviderXmlDefinition();
                definition.LoadFromNavigator(section);
                _factories[definition.Name] = definition;
            }
        }

        internal bool TryGetProvider(string name, out yb.ProviderBase factory)
        {
            return _factories.TryGetValue(name, out factory);
        }

        internal bool ContainsProvider(string name)
        {
            return _factories.ContainsKey(name);
        }

        internal yb.ProviderBase GetFactory(string name)
        {
            yb.ProviderBase factory;
            if (!TryGetProvider(name, out factory))
            {
                string message = an.StringFormatter.Format(StringResources.ErrorProviderNotFound, name);
                throw new zg.DeployException(Keys.KeyCode.ProviderNotFound, message, message);
            }
            return factory;
        }

        public IEnumerator<yb.ProviderBase> GetEnumerator()
        {
            return _factories.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
