using System;
using System.Text.RegularExpressions;
using fy;
using ml;

namespace la
{
    /// <summary>
    /// One rule of a skip directive: the name of what is tested (objectName, absolutePath,
    /// keyAttribute, xPath or attributes.NAME) and the pattern it is tested with. Patterns are
    /// regular expressions matched without regard to case; xPath holds an XPath expression.
    /// </summary>
    public class ObjectAttribute
    {
        private readonly string _name;
        private readonly string _value;

        public ObjectAttribute(string name, string value)
        {
            _name = name;
            _value = value;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Tests the rule stored under key against an object known only by its provider name and
        /// path: objectName against the name, absolutePath against the path. Any other rule needs
        /// the object itself and does not match.
        /// </summary>
        internal bool IsMatch(string key, string objectName, string targetPath)
        {
            if (key.Equals("objectName", StringComparison.OrdinalIgnoreCase))
            {
                return IsPatternMatch(objectName, false);
            }

            if (key.Equals("absolutePath", StringComparison.OrdinalIgnoreCase))
            {
                return IsPatternMatch(targetPath, false);
            }

            return false;
        }

        /// <summary>
        /// Tests the rule stored under key against an object: objectName against its kind,
        /// absolutePath against its full path, keyAttribute against its key value,
        /// and attributes.NAME against that attribute's value; any other rule does not match. With
        /// objectMatchOnly the objectName pattern must match the whole kind name.
        /// </summary>
        internal bool IsMatch(string key, SyncItem item, bool objectMatchOnly)
        {
            if (key.Equals("objectName", StringComparison.OrdinalIgnoreCase))
            {
                return IsPatternMatch(item.Name, objectMatchOnly);
            }

            if (key.Equals("absolutePath", StringComparison.OrdinalIgnoreCase))
            {
                return IsPatternMatch(item.ProviderPath, false);
            }

            if (key.Equals("keyAttribute", StringComparison.OrdinalIgnoreCase))
            {
                return item.KeyAttribute != null && IsPatternMatch(item.KeyAttribute.GetValue<string>(), false);
            }

            if (key.StartsWith("attributes.", StringComparison.OrdinalIgnoreCase))
            {
                ConfigAttribute attribute;
                if (!item.Attributes.TryGetValue(key.Substring("attributes.".Length), out attribute))
                {
                    return false;
                }
                return IsPatternMatch(attribute.GetValue<string>(), false);
            }

            return false;
        }

        private bool IsPatternMatch(string input, bool wholeInput)
        {
            if (input == null)
            {
                return false;
            }

            string pattern = wholeInput ? "^(?:" + _value + ")$" : _value;
            return Regex.IsMatch(input, pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }
    }
}
