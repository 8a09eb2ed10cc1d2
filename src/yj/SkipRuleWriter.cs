/*
 * Builds a sync rule from either direct arguments or the attributes of a replace element, and
 * rewrites attribute values of items as they pass through Add, AddChild and Update. Apply filters
 * an item in three steps, object name, then scope attribute, then each target attribute, and runs
 * a regular-expression replace on every value that matches. WriteTo writes the settings back in
 * the attribute form the XML constructor reads, so a rule set can be saved and loaded again.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Deployment.Resources;
using Microsoft.Web.Deployment;
using SyncEngine;

namespace yj
{
    /// <summary>
    /// The rule behind an ad-hoc replace (the "replace" element of a serialized rule set): in
    /// objects whose name matches objectName and, when a scope attribute is named, whose scope
    /// attribute matches scopeAttributeValue, every attribute named by targetAttributeName (all
    /// attributes when none is named) has the text matching match replaced by replace, before it
    /// is added or updated. All patterns are regular expressions and ignore case.
    /// </summary>
    internal class SkipRuleWriter : kc.SyncRule
    {
        /// <summary>
        /// CultureInvariant keeps case-insensitive matching the same whatever culture the process
        /// runs under.
        /// </summary>
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

        private readonly string _name;
        private readonly string _objectName;
        private readonly string _scopeAttributeName;
        private readonly string _scopeAttributeValue;
        private readonly string _targetAttributeName;
        private readonly string _match;
        private readonly string _replace;

        internal SkipRuleWriter(string objectName, string scopeAttributeName, string scopeAttributeValue, string targetAttributeName, string match, string replace)
        {
            if (String.IsNullOrEmpty(match))
            {
                // match is required; both constructors reject null or empty, so Apply always has a
                // pattern.
                throw new DeploymentException(StringResources.ReplaceRuleValueRequired, new object[] { "match" });
            }
            _objectName = objectName;
            _scopeAttributeName = scopeAttributeName;
            _scopeAttributeValue = scopeAttributeValue;
            _targetAttributeName = targetAttributeName;
            _match = match;
            // Regex.Replace refuses a null replacement, so null becomes empty and a matched text
            // is then deleted.
            _replace = replace ?? String.Empty;
        }

        /// <summary>
        /// Reads name, objectName, scopeAttributeName, scopeAttributeValue, targetAttributeName,
        /// match and replace from the element's attributes; any other attribute is an error.
        /// </summary>
        internal SkipRuleWriter(XPathNavigator navigator)
        {
            // Cloned so the caller's navigator stays on the element.
            XPathNavigator element = navigator.Clone();
            for (bool more = element.MoveToFirstAttribute(); more; more = element.MoveToNextAttribute())
            {
                // Attributes are told apart by local name alone, so a namespace prefix is ignored.
                switch (element.LocalName)
                {
                    case "name": _name = element.Value; break;
                    case "objectName": _objectName = element.Value; break;
                    case "scopeAttributeName": _scopeAttributeName = element.Value; break;
                    case "scopeAttributeValue": _scopeAttributeValue = element.Value; break;
                    case "targetAttributeName": _targetAttributeName = element.Value; break;
                    case "match": _match = element.Value; break;
                    case "replace": _replace = element.Value; break;
                    default:
                        // An unknown attribute stops the whole read, so a misspelled name is an
                        // error rather than ignored.
                        throw new DeploymentException(StringResources.InvalidReplaceDirective, new object[] { element.LocalName });
                }
            }
            if (String.IsNullOrEmpty(_match))
            {
                throw new DeploymentException(StringResources.ReplaceRuleValueRequired, new object[] { "match" });
            }
            // A missing replace attribute means matched text is deleted.
            if (_replace == null)
            {
                _replace = String.Empty;
            }
        }

        public override bool IsEnabled
        {
            get { return true; }
        }

        public override string ProviderName
        {
            get { return _name; }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameRuleReplaceRuleHandler; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionReplaceRuleHandler; }
        }

        /// <summary>
        /// Writes the settings back as attributes of the element, the form the constructor reads.
        /// </summary>
        internal void WriteTo(XmlElement element)
        {
            SetIfPresent(element, "objectName", _objectName);
            SetIfPresent(element, "scopeAttributeName", _scopeAttributeName);
            SetIfPresent(element, "scopeAttributeValue", _scopeAttributeValue);
            SetIfPresent(element, "targetAttributeName", _targetAttributeName);
            SetIfPresent(element, "match", _match);
            // replace is always written, even when empty, while the others are left out when
            // empty, which the constructor reads back the same way.
            element.SetAttribute("replace", _replace);
        }

        private static void SetIfPresent(XmlElement element, string name, string value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                element.SetAttribute(name, value);
            }
        }

        /// <summary>
        /// Returns the item with its matching attribute values replaced, or the item itself when
        /// nothing applies.
        /// </summary>
        internal fy.SyncItem Apply(fy.SyncItem item)
        {
            // Items with no attributes are passed through unchanged.
            if (item == null || item.Attributes == null)
            {
                return item;
            }
            // IsMatch searches anywhere in the name, so objectName "file" also matches "filePath";
            // ^file$ would match that name exactly.
            if (!String.IsNullOrEmpty(_objectName) && !Regex.IsMatch(item.Name, _objectName, Options))
            {
                return item;
            }
            if (!String.IsNullOrEmpty(_scopeAttributeName))
            {
                ml.ConfigAttribute scope;
                // With a scope attribute named, an item lacking it is skipped.
                if (!item.Attributes.TryGetValue(_scopeAttributeName, out scope))
                {
                    return item;
                }
                string scopeValue = scope.GetValue<string>();
                // With no scopeAttributeValue, having the scope attribute is enough; with one, a
                // null value never matches.
                if (!String.IsNullOrEmpty(_scopeAttributeValue) && (scopeValue == null || !Regex.IsMatch(scopeValue, _scopeAttributeValue, Options)))
                {
                    return item;
                }
            }

            // result starts as the item itself, so when nothing is replaced the caller gets the
            // same object back.
            fy.SyncItem result = item;
            // Attributes are read from the original item while replacements build up on result, so
            // each one is seen once.
            foreach (ml.ConfigAttribute attribute in item.Attributes)
            {
                if (!String.IsNullOrEmpty(_targetAttributeName) && !Regex.IsMatch(attribute.Name, _targetAttributeName, Options))
                {
                    continue;
                }
                string value = attribute.GetValue<string>();
                // The IsMatch test skips values the pattern leaves alone, so they cause no
                // WithAttribute call.
                if (value == null || !Regex.IsMatch(value, _match, Options))
                {
                    continue;
                }
                // Every occurrence is replaced and the replacement may use groups: match "old"
                // with replace "new" turns "OldSite" into "newSite", case being ignored.
                string replaced = Regex.Replace(value, _match, _replace, Options);
                // The attribute keeps its name and kind; only its value changes.
                result = result.WithAttribute(new nb.AttributeData(attribute.Name, replaced, attribute.Kind));
            }
            return result;
        }

        public override void Add(SyncContext syncContext, fy.SyncItem destObject, ref fy.SyncItem deltaDestObject, ref bool noChildUpdate)
        {
            // The rule rewrites the incoming delta only; destObject and noChildUpdate are not
            // used.
            deltaDestObject = Apply(deltaDestObject);
        }

        public override void AddChild(SyncContext syncContext, fy.SyncItem destObject, ref fy.SyncItem deltaDestObject, ref bool noChildUpdate)
        {
            deltaDestObject = Apply(deltaDestObject);
        }

        public override void Update(SyncContext syncContext, fy.SyncItem destObject, ref fy.SyncItem deltaDestObject, ref bool noChildUpdate)
        {
            deltaDestObject = Apply(deltaDestObject);
        }
    }
}
