/*
 * Holds one rule's name, value, path, argument and settings collection. A rule can be built from
 * explicit values, from a sync item, or from an XML node whose attributes fill it. For a rule
 * named "setAcl", matched case-insensitively, the value and argument are its path with the leading
 * configPathRoot replaced by pathRoot. For every other rule they are pathRoot itself.
 */
using System;
using System.Xml.XPath;
using DeployUtilities;
using fy;
using mf;
using SettingsCollections;

namespace PathRules
{
    class PathRule
    {
        string _name;

        string _value;

        string _path;

        string _argument;

        SettingsCollection _attributes;

        public PathRule(string name, string value, string path, string argument, SettingsCollection ruleAttributes)
        {
            _name = name;
            _value = value;
            _path = path;
            _argument = argument;

            // A new collection is built for the rule's name. Only settings already defined in it
            // are overwritten from ruleAttributes, and entries with a null value or an unknown
            // name are ignored.
            _attributes = new SettingsCollection(_name);

            foreach (ComponentSetting customData in ruleAttributes)
            {
                ComponentSetting data;
                if (customData.Value != null && _attributes.TryGetItem(customData.Name, out data))
                {
                    data.Value = customData.Value;
                }
            }
        }

        internal PathRule(SyncItem item, string pathRoot, string configPathRoot)
        {
            _name = item.Provider.ProviderName;
            _attributes = new SettingsCollection(_name);
            _path = item.ProviderPath;

            // When the item has provider info, the fresh collection is discarded and that info's
            // Target collection is used instead.
            if (item.ProviderInfo != null)
            {
                _attributes = item.ProviderInfo.Target;
            }

            if (string.Equals(_name, "setAcl", StringComparison.OrdinalIgnoreCase))
            {
                // Value and argument receive the same string. The same rule is repeated in the XML
                // constructor below.
                _value = _argument = ProviderUtilities.ReplaceLeadingPath(_path, configPathRoot, pathRoot);
            }
            else
            {
                _value = _argument = pathRoot;
            }
        }

        public PathRule(XPathNavigator node, string pathRoot, string configPathRoot)
        {
            _name = node.Name;

            _attributes = new SettingsCollection(_name);

            bool success = node.MoveToFirstAttribute();

            while (success)
            {
                // A "path" attribute, matched case-insensitively, sets _path. If the node has
                // none, _path stays null and that null is what ReplaceLeadingPath receives for
                // setAcl.
                if (string.Equals(node.Name, "path", StringComparison.OrdinalIgnoreCase))
                {
                    _path = node.Value;
                }
                else
                {
                    ComponentSetting customAttr;
                    // Attributes the rule's collection does not define are ignored.
                    if (_attributes.TryGetItem(node.Name, out customAttr))
                    {
                        _attributes[node.Name].Value = node.Value;
                    }
                }

                // The navigator is not moved back to its element, so if the element has any
                // attributes, a caller sharing the navigator finds it on the last one.
                success = node.MoveToNextAttribute();
            }

            if (string.Equals(_name, "setAcl", StringComparison.OrdinalIgnoreCase))
            {
                _value = _argument = ProviderUtilities.ReplaceLeadingPath(_path, configPathRoot, pathRoot);
            }
            else
            {
                _value = _argument = pathRoot;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
        }

        public string Path
        {
            get
            {
                return _path;
            }
        }

        public string Argument
        {
            get
            {
                return _argument;
            }
        }

        public SettingsCollection Attributes
        {
            get
            {
                return _attributes;
            }
        }
    }
}
