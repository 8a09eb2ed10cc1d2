/*
 * Holds parameters in two structures kept in step: a list that keeps insertion order for
 * enumeration and serialization, and a case-insensitive dictionary for lookup by name. Add and
 * Clear also set or clear each parameter's owner through SetAccessControl. AddParameters reads a
 * parameters document into the list and CreateNavigator writes one, so the two round-trip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using Deployment.Resources;
using Deployment.SyncParameters;
using Microsoft.Web.Deployment;

namespace qk
{
    /// <summary>
    /// The parameters of a package or a sync, in the order added. Names are unique and match
    /// without regard to case; a parameter belongs to one list at a time.
    /// </summary>
    public class AccessControlList : IEnumerable<SyncParameter>
    {
        private readonly List<SyncParameter> _parameters = new List<SyncParameter>();
        /// <summary>
        /// OrdinalIgnoreCase makes "SiteName" and "sitename" one name, so adding both throws in
        /// Add.
        /// </summary>
        private readonly Dictionary<string, SyncParameter> _parametersByName = new Dictionary<string, SyncParameter>(StringComparer.OrdinalIgnoreCase);

        public int Count
        {
            get { return _parameters.Count; }
        }

        public void Add(SyncParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            // Checked before anything changes, so a rejected duplicate leaves the list and the
            // parameter's owner untouched.
            if (_parametersByName.ContainsKey(parameter.Name))
            {
                throw new DeploymentException(StringResources.ParameterAlreadyDefined, new object[] { parameter.Name });
            }
            parameter.SetAccessControl(this);
            _parametersByName.Add(parameter.Name, parameter);
            _parameters.Add(parameter);
        }

        public void Clear()
        {
            foreach (SyncParameter parameter in _parameters)
            {
                // Each parameter's owner is cleared before the collections are emptied.
                parameter.SetAccessControl(null);
            }
            _parameters.Clear();
            _parametersByName.Clear();
        }

        public bool Contains(string name)
        {
            return _parametersByName.ContainsKey(name);
        }

        /// <summary>
        /// The parameter of that name, or null.
        /// </summary>
        public SyncParameter this[string name]
        {
            get
            {
                SyncParameter parameter;
                TryGetParameter(name, out parameter);
                // TryGetParameter leaves parameter null when the name is absent; a null name
                // throws from the dictionary.
                return parameter;
            }
        }

        public bool TryGetParameter(string name, out SyncParameter parameter)
        {
            return _parametersByName.TryGetValue(name, out parameter);
        }

        /// <summary>
        /// Adds the parameter elements of a parameters document (root &lt;parameters&gt;); filePath
        /// names the document in errors. Comments and whitespace are passed over.
        /// </summary>
        internal void AddParameters(XPathNavigator navigator, string filePath)
        {
            // Works on a clone so the caller's navigator keeps its position.
            XPathNavigator root = navigator.Clone();
            if (root.NodeType == XPathNodeType.Root)
            {
                root.MoveToFirstChild();
                // From the document root, skips comments, processing instructions and whitespace
                // to reach the root element; a navigator already on an element is used as it is.
                while (root.NodeType != XPathNodeType.Element && root.MoveToNext())
                {
                }
            }
            // The check uses the local name alone, so the element's namespace is not compared.
            if (root.LocalName != "parameters")
            {
                throw new en.ConfigFormatException(root, filePath, StringResources.ExpectingElement, "parameters");
            }
            for (bool more = root.MoveToFirstChild(); more; more = root.MoveToNext())
            {
                if (root.NodeType != XPathNodeType.Element)
                {
                    continue;
                }
                if (root.LocalName != "parameter")
                {
                    throw new en.ConfigFormatException(root, filePath, StringResources.UnexpectedElement, root.LocalName);
                }
                // The clone fixes this element for the parameter, since root moves on; a duplicate
                // name throws from Add and leaves the document's earlier parameters added.
                Add(new SyncParameter(root.Clone(), filePath));
            }
        }

        /// <summary>
        /// The list as a parameters document, the form AddParameters reads.
        /// </summary>
        public XPathNavigator CreateNavigator()
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            XmlElement root = document.CreateElement("parameters");
            foreach (SyncParameter parameter in _parameters)
            {
                XmlElement element = document.CreateElement("parameter");
                parameter.Serialize(element);
                root.AppendChild(element);
            }
            document.AppendChild(root);
            // The navigator starts at the document root, a position AddParameters accepts.
            return document.CreateNavigator();
        }

        public IEnumerator<SyncParameter> GetEnumerator()
        {
            return _parameters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _parameters.GetEnumerator();
        }
    }
}
