/*
 * Holds a named set of skip directives, each an ObjectAttribute keyed by directive name, plus an
 * enabled flag. The set can be filled from a directive string through DeploymentStringParser, from
 * an XML element whose skip children carry directives as attributes, or started empty and filled
 * through AddRule. MatchesAllRules and MatchesAllProviders succeed only when every directive
 * matches, so an empty set matches anything. Every mutation, and every assignment to Enabled,
 * raises the change flag read through IsModified. GetDirectiveString2 writes the directives back
 * as a comma-separated string of name=value pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Xml.XPath;
using Deployment.Resources;
using Packages;
using XmlUtilities;
using an;
using en;
using fy;
using la;
using Model.NamedItem;
using ty;

namespace SkipRules
{
    [DebuggerDisplay("Name = {ProviderName,nq}, Enabled = {Enabled}, {GetDirectiveString(),nq}")]
    public class SkipDirectiveSet : IEnumerable<ObjectAttribute>, IEnumerable, IPackageInfo, IParameterSerializable, IChangeTracked
    {
        /// <summary>
        /// Keyed by directive name. The name-only and XML constructors use a case-insensitive
        /// comparer, while the string constructor keeps whatever dictionary the parser returns.
        /// </summary>
        private Dictionary<string, ObjectAttribute> _directiveElements;
        private string _name;
        /// <summary>
        /// Raised by every mutation and by setting Enabled. It is read and cleared through
        /// IsModified.
        /// </summary>
        private bool _collectionChanged;
        private bool _enabled = true;

        public SkipDirectiveSet(string name)
        {
            _name = name;
            _directiveElements = new Dictionary<string, ObjectAttribute>(System.StringComparer.OrdinalIgnoreCase);
            _enabled = true;
        }

        public SkipDirectiveSet(string name, string skipDirective) : this(name, skipDirective, true) 
        {
        }

        /// <summary>
        /// Reads a set from XML: a required name attribute, an optional enabled attribute, and
        /// child skip elements whose attributes become directives. Malformed input throws
        /// ConfigFormatException, which carries the file path.
        /// </summary>
        internal SkipDirectiveSet(XPathNavigator xpathDav, string filePath)
        {
            string name = xpathDav.GetAttribute("name", String.Empty);
            if (String.IsNullOrEmpty(name))
            {
                throw new ConfigFormatException(xpathDav, filePath, StringResources.ExpectingAttribute, "name");
            }
            _name = name;

            string enabled = xpathDav.GetAttribute("enabled", string.Empty);
            // When enabled is absent the field keeps its default of true. A value that is present
            // must parse as a boolean, ignoring case.
            if (!String.IsNullOrEmpty(enabled) && !Boolean.TryParse(enabled, out _enabled))
            {
                throw new ConfigFormatException(xpathDav, filePath, StringResources.ArgumentIsNotValid, "enabled");
            }

            bool hasChildren = xpathDav.MoveToFirstChild();
            _directiveElements = new Dictionary<string, ObjectAttribute>(System.StringComparer.OrdinalIgnoreCase);
            while (hasChildren)
            {
                // Any non-skip element fails here, so the else branch below, which handles
                // non-content nodes, is not reached for such elements.
                if (xpathDav.NodeType == XPathNodeType.Element && xpathDav.Name != "skip")
                {
                    throw new ConfigFormatException(xpathDav, filePath, StringResources.ExpectingElement, "skip");
                }

                if (xpathDav.LocalName.Equals("skip", StringComparison.Ordinal))
                {
                    // Each attribute is added with Dictionary.Add into one shared dictionary, so
                    // the same directive name appearing twice, even on different skip elements,
                    // throws ArgumentException.
                    bool hasAttributes = xpathDav.MoveToFirstAttribute();
                    while (hasAttributes)
                    {
                        // Only these attributes of skip are supported.
                        if (xpathDav.Name == "objectName" 
                            || xpathDav.Name == "absolutePath" 
                            || xpathDav.Name == "xPath" 
                            || xpathDav.Name == "keyAttribute")
                        {
                            _directiveElements.Add(xpathDav.Name, new ObjectAttribute(xpathDav.Name, xpathDav.Value));
                        }
                        else if (xpathDav.Name == "attributeName")
                        {
                            // An attributeName must be followed directly by attributeValue, and
                            // the pair is stored under attributes. plus the name. For example,
                            // attributeName='mode' attributeValue='x' gives the key
                            // attributes.mode with the value x.
                            string attributeName = "attributes." + xpathDav.Value;
                            if (!xpathDav.MoveToNextAttribute() || xpathDav.Name != "attributeValue")
                            {
                                throw new ConfigFormatException(xpathDav, filePath, StringResources.ExpectingAttribute, "attributeValue");
                            }

                            string attributeValue = xpathDav.Value;
                            _directiveElements.Add(attributeName, new ObjectAttribute(attributeName, attributeValue));
                        }
                        else if (xpathDav.Name == "attributeValue")
                        {
                            // attribute value is checked in attributeName, so just skip if it isn't specified with a name.
                        }
                        else
                        {
                            throw new ConfigFormatException(xpathDav, filePath, StringResources.ExpectingAttribute, "objectName, absolutePath, keyAttribute, xPath, attributeName, attributeValue");
                        }

                        hasAttributes = xpathDav.MoveToNextAttribute();
                        if (!hasAttributes)
                        {
                            xpathDav.MoveToParent(); // move back to the element after the last attribute.
                        }
                    }
                }
                else
                {
                    // A node that is not an element fails only when XmlHelper.IsContentNode
                    // reports it as content.
                    if (XmlHelper.IsContentNode(xpathDav))
                    {
                        throw new ConfigFormatException(xpathDav, filePath, StringResources.UnexpectedElement, xpathDav.LocalName);
                    }
                }
                // After MoveToParent the navigator is back on the skip element, and a skip element
                // without attributes never left it, so MoveToNext reaches the next sibling.
                hasChildren = xpathDav.MoveToNext();
            }
        }
 
        /// <summary>
        /// Appends name=value, with a leading comma when the builder is not empty. A null or empty
        /// value adds nothing. For example, a builder holding a=1 plus (b, 2) becomes a=1,b=2.
        /// </summary>
        internal static void AppendPair(StringBuilder builder, string name, string stringValue)
    {
            if (!String.IsNullOrEmpty(stringValue))
            {
                if (builder.Length > 0)
                {
                    builder.Append(",");
                }
                builder.Append(name);
                builder.Append("=");
                builder.Append(stringValue);
            }
        }

        public SkipDirectiveSet(string name, string skipDirective, bool enabled)
        {
                // An empty string is rejected in the same way as null, with ArgumentNullException.
                if (String.IsNullOrEmpty(name))
                {
                    throw new ArgumentNullException("name");
                }
                if (String.IsNullOrEmpty(skipDirective))
                {
                    throw new ArgumentNullException("skipDirective");
                }

            _name = name;
            _enabled = enabled;
            Init(skipDirective);
        }

        private void Init(string skipDirective)
        {
            // Replaces the directive dictionary with the parser's result for the whole string.
            DeploymentStringParser parser = new DeploymentStringParser();
            _directiveElements = parser.Parse(skipDirective);
        }

        #region IEnumerable<ObjectAttribute> Members

        public IEnumerator<ObjectAttribute> GetEnumerator()
        {
            // Yields the directive values in the dictionary's enumeration order.
            return _directiveElements.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _directiveElements.Values.GetEnumerator();
        }

        #endregion

        public int Count
        {
            get
           {
               return _directiveElements.Count;
           }
        }

        public ObjectAttribute this[string name]
        {
            get
            {
                // Throws KeyNotFoundException for a missing name; TryGetRule is the non-throwing
                // form.
                return _directiveElements[name];
            }
        }

        public bool TryGetRule(string name, out ObjectAttribute directiveElement)
        {
            return (_directiveElements.TryGetValue(name, out directiveElement));
        }

        public void AddRule(ObjectAttribute element)
        {
            // Keyed by the element's ObjectName. A duplicate throws in Add before the change flag
            // is set.
            _directiveElements.Add(element.ObjectName, element);
            _collectionChanged = true;
        }

        public void ClearRules()
        {
            _directiveElements.Clear();
            _collectionChanged = true;
        }

        public void RemoveRule(string name)
        {
            // Removing a name that is absent leaves the dictionary unchanged but still sets the
            // change flag.
            _directiveElements.Remove(name);
            _collectionChanged = true;
        }

        // Matches all directives existing in the rule and in the input set
        internal bool MatchesAllRules(string objectName, string targetPath)
        {
            // Stops at the first directive that does not match. With no directives the loop is
            // skipped, 0 equals 0, and the method returns true.
            int matchCount = 0;
            foreach (KeyValuePair<string, ObjectAttribute> pair in _directiveElements)
            {
                if (pair.Value.IsMatch(pair.Key, objectName, targetPath))
                {
                    matchCount++;
                }
                else
                {
                    return false;
                }
            }

            if (_directiveElements.Count == matchCount)
            {
                return true;
            }

            return false;
        }

        internal bool MatchesAllProviders(SyncItem deployObject, bool objectMatchOnly)
        {
            // Applies the same all-must-match rule to a SyncItem, passing objectMatchOnly to each
            // IsMatch call.
            int matchCount = 0;
            foreach (KeyValuePair<string, ObjectAttribute> pair in _directiveElements)
            {
                if (pair.Value.IsMatch(pair.Key, deployObject, objectMatchOnly))
                {
                    matchCount++;
                }
                else
                {
                    return false;
                }
            }

            if (_directiveElements.Count == matchCount)
            {
                return true;
            }

            return false;
        }

        internal bool MatchesProvider(SyncItem deployObject)
        {
            // Requires a full match by passing objectMatchOnly as false.
            return MatchesAllProviders(deployObject, false);
        }

        /// <summary>
        /// Wraps each value in double quotes unless it contains one. If it does, single quotes are
        /// used unless it contains one of those too, and then the value is written raw. For
        /// example, a"b becomes 'a"b'.
        /// </summary>
        internal string GetDirectiveString2()
        {
            StringBuilder directive = new StringBuilder();
            foreach (ObjectAttribute directiveElement in _directiveElements.Values)
            {
                if (directive.Length > 0)
                {
                    directive.Append(",");
                }
                directive.Append(directiveElement.ObjectName);
                directive.Append("=");
                if (directiveElement.Value.IndexOf('"') == -1)
                {
                    directive.Append("\"");
                    directive.Append(directiveElement.Value);
                    directive.Append("\"");
                }
                else if (directiveElement.Value.IndexOf('\'') == -1)
                {
                    directive.Append("'");
                    directive.Append(directiveElement.Value);
                    directive.Append("'");
                }
                else
                {
                    directive.Append(directiveElement.Value.ToString());
                }
            }

            return directive.ToString();
        }

        public bool Enabled
        {
            get 
            {
               return _enabled;
            }
            set
            {
               _enabled = value;
               // Marks the set modified even when the assigned value is the same as before.
               _collectionChanged = true;
            }
        }

        public string ProviderName
        {
            get { return _name; }
        }

        public string DisplayName
        {
            get { return _name; }
        }

        public string Description2
        {
            get { return StringFormatter.Format(StringResources.DescriptionSkipDirective, new object[] { _name }); }
        }

        /// <summary>
        /// Virtual, so a subclass can supply a category; the base returns an empty string.
        /// </summary>
        public virtual string Category
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// This explicit IChangeTracked.IsEnabled reads and writes the modification flag, not
        /// Enabled.
        /// </summary>
        bool IChangeTracked.IsEnabled
        {
            get
            {
                return IsModified;
            }
            set
            {
                IsModified = value;
            }
        }

        public bool IsModified
        {
            get
            {
                return _collectionChanged;
            }
            internal set
            {
                _collectionChanged = value;
            }
        }
    }
}
