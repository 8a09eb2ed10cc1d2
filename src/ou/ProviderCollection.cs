using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using Deployment.Resources;
using WebDeployment;

namespace ou
{
    /// <summary>
    /// The rules of a sync, kept in the order they run: by the rule's Priority, lowest first, and
    /// in the order added among equal priorities. Names are unique and match without regard to
    /// case.
    /// </summary>
    public class ProviderCollection : IEnumerable<HandlerProvider>
    {
        private readonly List<HandlerProvider> _rules = new List<HandlerProvider>();
        private readonly Dictionary<string, HandlerProvider> _rulesByName = new Dictionary<string, HandlerProvider>(StringComparer.OrdinalIgnoreCase);

        public ProviderCollection()
        {
        }

        /// <summary>
        /// The built-in rules (the catalog's rule types), then the changes of the settings file's
        /// rules section: each &lt;rule name= [type=] [enabled=]&gt; names a built-in rule or adds
        /// the rule of the given type under that name, may turn it on or off, and hands the element
        /// (with any child settings) to the rule's Initialize. A null section leaves the built-in
        /// rules as they are.
        /// </summary>
        internal ProviderCollection(XPathNavigator rulesSection, string configPath)
        {
            IEnumerable<Type> ruleTypes = Plugins.Providers.ProviderCatalog.ComponentTypes;
            if (ruleTypes != null)
            {
                foreach (Type type in ruleTypes)
                {
                    Add(HandlerProvider.CreateFromType(type));
                }
            }
            if (rulesSection != null)
            {
                ReadRules(rulesSection.Clone(), configPath);
            }
        }

        private void ReadRules(XPathNavigator navigator, string configPath)
        {
            for (bool more = navigator.MoveToFirstChild(); more; more = navigator.MoveToNext())
            {
                if (navigator.LocalName.Equals("rule", StringComparison.OrdinalIgnoreCase))
                {
                    string name = navigator.GetAttribute("name", string.Empty);
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new en.ConfigFormatException(navigator, configPath, StringResources.ExpectingAttribute, "name");
                    }
                    HandlerProvider rule;
                    if (!TryGet(name, out rule))
                    {
                        rule = HandlerProvider.CreateFromName(navigator.GetAttribute("type", string.Empty));
                        rule.SetName(name);
                        Add(rule);
                    }

                    string enabled = navigator.GetAttribute("enabled", string.Empty);
                    if (!string.IsNullOrEmpty(enabled))
                    {
                        bool isEnabled;
                        if (!bool.TryParse(enabled, out isEnabled))
                        {
                            throw new en.ConfigFormatException(navigator, configPath, StringResources.ArgumentIsNotValid, "enabled");
                        }
                        rule.IsEnabled = isEnabled;
                    }
                    rule.InitializeHandler(navigator.Clone(), configPath);
                }
                else if (XmlUtilities.XmlHelper.IsContentNode(navigator))
                {
                    throw new en.ConfigFormatException(navigator, configPath, StringResources.UnexpectedElement, navigator.LocalName);
                }
            }
        }

        public int Count
        {
            get { return _rules.Count; }
        }

        /// <summary>
        /// Inserts the rule after every rule of lower or equal priority. A duplicate name throws.
        /// </summary>
        public void Add(HandlerProvider rule)
        {
            if (rule == null)
            {
                throw new ArgumentNullException("rule");
            }
            _rulesByName.Add(rule.ProviderName, rule);
            int index = _rules.Count;
            while (index > 0 && _rules[index - 1].Handler.Priority > rule.Handler.Priority)
            {
                index--;
            }
            _rules.Insert(index, rule);
        }

        public bool Remove(string name)
        {
            HandlerProvider rule;
            if (!_rulesByName.TryGetValue(name, out rule))
            {
                return false;
            }
            _rulesByName.Remove(name);
            return _rules.Remove(rule);
        }

        public bool Contains(string name)
        {
            return _rulesByName.ContainsKey(name);
        }

        public bool TryGet(string name, out HandlerProvider rule)
        {
            return _rulesByName.TryGetValue(name, out rule);
        }

        public void Clear()
        {
            _rules.Clear();
            _rulesByName.Clear();
        }

        public IEnumerator<HandlerProvider> GetEnumerator()
        {
            return _rules.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _rules.GetEnumerator();
        }
    }
}
