using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using Deployment.Resources;
using la;
using Microsoft.Web.Deployment;
using SyncEngine;

namespace me
{
    /// <summary>
    /// The rule behind an ad-hoc skip (the "skip" element of a serialized rule set): an object
    /// whose objectName, absolutePath, xPath, keyAttribute and attributes.NAME all match the
    /// given regular expressions is neither added, updated nor deleted.
    /// </summary>
    internal class ReplaceRuleWriter : kc.SyncRule
    {
        private readonly string _name;
        private readonly List<ObjectAttribute> _rules = new List<ObjectAttribute>();

        /// <summary>
        /// Reads the element's attributes: name, and one rule for each of objectName,
        /// absolutePath, xPath, keyAttribute and attributes.NAME. Any other attribute is an error.
        /// </summary>
        internal ReplaceRuleWriter(XPathNavigator navigator)
        {
            XPathNavigator element = navigator.Clone();
            for (bool more = element.MoveToFirstAttribute(); more; more = element.MoveToNextAttribute())
            {
                string key = element.LocalName;
                if (key == "name")
                {
                    _name = element.Value;
                }
                else if (key == "objectName" || key == "absolutePath" || key == "xPath" || key == "keyAttribute"
                    || key.StartsWith(ObjectAttribute.AttributePrefix, StringComparison.Ordinal))
                {
                    _rules.Add(new ObjectAttribute(key, element.Value));
                }
                else
                {
                    throw new DeploymentException(StringResources.InvalidSkipDirective, new object[] { key });
                }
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
            get { return StringResources.FriendlyNameRuleSkipRuleHandler; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionRuleSkipRuleHandler; }
        }

        /// <summary>
        /// Writes the rules back as attributes of the element, the form the constructor reads.
        /// </summary>
        internal void WriteTo(XmlElement element)
        {
            foreach (ObjectAttribute rule in _rules)
            {
                element.SetAttribute(rule.ObjectName, rule.Value);
            }
        }

        /// <summary>
        /// True when the skip has rules and the object matches every one of them.
        /// </summary>
        internal bool Matches(fy.SyncItem item)
        {
            if (item == null || _rules.Count == 0)
            {
                return false;
            }
            foreach (ObjectAttribute rule in _rules)
            {
                if (!rule.IsMatch(rule.ObjectName, item, false))
                {
                    return false;
                }
            }
            return true;
        }

        public override void Add(SyncContext syncContext, fy.SyncItem destObject, ref fy.SyncItem deltaDestObject, ref bool noChildUpdate)
        {
            if (Matches(deltaDestObject) || Matches(destObject))
            {
                noChildUpdate = false;
            }
        }

        public override void AddChild(SyncContext syncContext, fy.SyncItem destObject, ref fy.SyncItem deltaDestObject, ref bool noChildUpdate)
        {
            // destObject is the parent the child would be added under.
            if (Matches(deltaDestObject))
            {
                noChildUpdate = false;
            }
        }

        public override void Update(SyncContext syncContext, fy.SyncItem destObject, ref fy.SyncItem deltaDestObject, ref bool noChildUpdate)
        {
            if (Matches(deltaDestObject) || Matches(destObject))
            {
                noChildUpdate = false;
            }
        }

        public override void Delete(SyncContext syncContext, fy.SyncItem destObject, fy.SyncItem deltaDestObject, ref bool noChildUpdate)
        {
            if (Matches(destObject))
            {
                noChildUpdate = false;
            }
        }
    }
}
