using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using App.Regex;
using Deployment.Resources;
using en;
using it;
using la;
using SkipRules;
using WebDeployment.Store;

namespace SkipDirectives
{
    /// <summary>
    /// Skip directives kept in skipDirectives.xml; each directive is a named set of skip rules that
    /// can be turned on or off.
    /// </summary>
    internal sealed class SkipDirectiveCollection : SettingsCollectionBase<SkipDirectiveSet>
    {
        public SkipDirectiveCollection(ParameterStore runtime, string path)
            : base(runtime, path, "skipDirectives.xml")
        {
        }

        public void AddDirective(string name, string directive, bool isEnabled)
        {
            SkipDirectiveSet skipDirective = new SkipDirectiveSet(name, directive, isEnabled);
            Add(skipDirective);
        }

        protected override void LoadFromFile(XPathNavigator navigator, string path)
        {
            // The root must be skipDirectives; the file is rejected otherwise.
            navigator.MoveToFirstChild();
            if (navigator.Name != "skipDirectives")
            {
                throw new ConfigFormatException(navigator, path, StringResources.ExpectingElement, "skipDirectives");
            }

            bool hasChild = navigator.MoveToFirstChild();

            while (hasChild)
            {
                // Only elements are checked, so comments and whitespace nodes are skipped; any
                // element other than skipDirective is an error.
                if (navigator.NodeType == XPathNodeType.Element)
                {
                    if (navigator.Name == "skipDirective")
                    {
                        SkipDirectiveSet ruleSet = new SkipDirectiveSet(navigator.Clone(), path);
                        Add(ruleSet);
                    }
                    else
                    {
                        throw new ConfigFormatException(navigator, path, StringResources.UnexpectedElement, navigator.NodeType);
                    }
                }

                hasChild = navigator.MoveToNext();
            }
        }

        /// <summary>
        /// Rewrites objectName rules that match pattern with the regex replacement, then re-escapes
        /// the result so it is stored as a literal pattern.
        /// </summary>
        internal void ApplyReplacements(string name, string pattern, string replacement)
        {
            List<ObjectAttribute> newSkipSets = new List<ObjectAttribute>();
            List<ObjectAttribute> oldSkipSets = new List<ObjectAttribute>();
            foreach (SkipDirectiveSet skipSet in this)
            {
                newSkipSets.Clear();
                oldSkipSets.Clear();
                foreach (ObjectAttribute item in skipSet)
                {
                    if (item.Name.Equals("objectName", StringComparison.OrdinalIgnoreCase) &&
                        System.Text.RegularExpressions.Regex.IsMatch(item.Value, pattern))
                    {
                        oldSkipSets.Add(item);

                        // ok now build the new entries.
                        string newPath = RegexHelper.ReplaceAll(item.Value, pattern, replacement);
                        newSkipSets.Add(new ObjectAttribute(item.Name, RegexHelper.EscapeSafe(newPath)));
                    }
                }

                // Matches are gathered first and applied after the loop so the set is not changed
                // while it is enumerated; all removals run before the additions.
                foreach (ObjectAttribute item in oldSkipSets)
                {
                    skipSet.RemoveRule(item.Name);
                }

                foreach (ObjectAttribute item in newSkipSets)
                {
                    skipSet.AddRule(item);
                }
            }
        }

        /// <summary>
        /// Writes the sets back as skipDirectives/skipDirective/skip elements, one attribute per
        /// rule, which is the layout LoadFromFile reads.
        /// </summary>
        protected override void LoadDocument(XmlDocument document, ParameterStore authorization)
        {
            XmlElement root = document.CreateElement("skipDirectives");
            foreach (SkipDirectiveSet skipSet in this)
            {
                XmlElement skipNode = document.CreateElement("skipDirective");
                skipNode.SetAttribute("name", skipSet.Name);
                skipNode.SetAttribute("enabled", skipSet.Enabled.ToString());
                foreach (ObjectAttribute item in skipSet)
                {
                    XmlElement skipElement = document.CreateElement("skip");
                    skipElement.SetAttribute(item.Name, item.Value);
                    skipNode.AppendChild(skipElement);
                }
                root.AppendChild(skipNode);
            }
            document.AppendChild(root);
        }
    }
}
