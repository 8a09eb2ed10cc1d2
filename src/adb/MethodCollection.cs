/*
 * Gathers the extension methods available to a sync, keyed by name without regard to case. The
 * built-ins from the provider catalog are added first, then those named in the settings file's
 * methods section; a name already present is never replaced, so a built-in wins over a configured
 * method of the same name and the first configured one wins over later ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using Deployment.Resources;
using fn;

namespace adb
{
    /// <summary>
    /// The methods that can be run on sync objects: the built-in ones the provider catalog found,
    /// and those the settings file's methods section names by type
    /// (&lt;method name="..." type="..."/&gt;). Names are compared without case.
    /// </summary>
    internal class MethodCollection : IEnumerable<ExtensionMethodBase>
    {
        /// <summary>
        /// Kept in the order added; lookups scan it from the front.
        /// </summary>
        private readonly List<ExtensionMethodBase> _methods = new List<ExtensionMethodBase>();

        internal MethodCollection(XPathNavigator methodsSection, string configPath)
        {
            foreach (Type type in Plugins.Providers.ProviderCatalog.ServiceTypes)
            {
                Add(ob.InstanceFactory.CreateFromType<ExtensionMethodBase>(type));
            }

            // With no methods section only the built-ins are kept.
            if (methodsSection == null)
            {
                return;
            }
            // Moves the caller's navigator onto the section's children, and it stays on a child
            // afterwards; MoveToFirstChild can land on text or a comment, which the check below
            // skips, while later steps visit only elements.
            for (bool more = methodsSection.MoveToFirstChild(); more; more = methodsSection.MoveToNext(XPathNodeType.Element))
            {
                if (methodsSection.NodeType != XPathNodeType.Element)
                {
                    continue;
                }
                if (methodsSection.LocalName != "method")
                {
                    // Any element other than method makes the whole file invalid, not just that
                    // entry.
                    throw new en.ConfigFormatException(methodsSection, configPath, StringResources.UnexpectedElement, methodsSection.LocalName);
                }
                string typeName = methodsSection.GetAttribute("type", string.Empty);
                if (string.IsNullOrEmpty(typeName))
                {
                    throw new en.ConfigFormatException(methodsSection, configPath, StringResources.ExpectingAttribute, "type");
                }
                // The type name is resolved and instantiated here; a failure to do so propagates
                // out of the constructor.
                Add(ob.InstanceFactory.CreateFromTypeName<ExtensionMethodBase>(typeName));
            }
        }

        private void Add(ExtensionMethodBase method)
        {
            ExtensionMethodBase existing;
            // A duplicate name is dropped without an error.
            if (!TryGet(method.Name, out existing))
            {
                _methods.Add(method);
            }
        }

        internal bool TryGet(string name, out ExtensionMethodBase method)
        {
            // Linear scan with an OrdinalIgnoreCase comparison; the out value is null when nothing
            // matches.
            method = _methods.Find(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
            return method != null;
        }

        public IEnumerator<ExtensionMethodBase> GetEnumerator()
        {
            return _methods.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
