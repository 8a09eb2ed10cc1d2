using System;
using System.Text;
using System.Text.RegularExpressions;

namespace la
{
    /// <summary>
    /// One rule of a skip directive: the name of what it looks at (objectName, absolutePath,
    /// xPath, keyAttribute or attributes.NAME) and a regular expression that value must match.
    /// Matching ignores case.
    /// </summary>
    public class ObjectAttribute
    {
        internal const string AttributePrefix = "attributes.";

        private readonly string _objectName;
        private readonly string _value;

        public ObjectAttribute(string objectName, string value)
        {
            _objectName = objectName;
            _value = value;
        }

        /// <summary>
        /// What the rule looks at, such as objectName or attributes.path.
        /// </summary>
        public string ObjectName
        {
            get { return _objectName; }
        }

        /// <summary>
        /// The regular expression.
        /// </summary>
        public string Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Matches against a bare provider name and path: only objectName and absolutePath rules
        /// can match here.
        /// </summary>
        internal bool IsMatch(string key, string objectName, string targetPath)
        {
            if (key.Equals("objectName", StringComparison.OrdinalIgnoreCase))
            {
                return Matches(objectName);
            }
            if (key.Equals("absolutePath", StringComparison.OrdinalIgnoreCase))
            {
                return Matches(targetPath);
            }
            return false;
        }

        /// <summary>
        /// Matches against a sync object. With objectMatchOnly only the objectName rule is
        /// compared and every other rule counts as matched.
        /// </summary>
        internal bool IsMatch(string key, fy.SyncItem item, bool objectMatchOnly)
        {
            if (key.Equals("objectName", StringComparison.OrdinalIgnoreCase))
            {
                return Matches(item.Name);
            }
            if (objectMatchOnly)
            {
                return true;
            }
            if (key.Equals("absolutePath", StringComparison.OrdinalIgnoreCase))
            {
                return Matches(item.ProviderPath);
            }
            if (key.Equals("keyAttribute", StringComparison.OrdinalIgnoreCase))
            {
                return item.KeyAttribute != null && Matches(item.KeyAttribute.GetValue<string>());
            }
            if (key.Equals("xPath", StringComparison.OrdinalIgnoreCase))
            {
                return Matches(GetXPath(item));
            }
            if (key.StartsWith(AttributePrefix, StringComparison.OrdinalIgnoreCase))
            {
                ml.ConfigAttribute attribute;
                if (item.Attributes != null && item.Attributes.TryGetValue(key.Substring(AttributePrefix.Length), out attribute))
                {
                    return Matches(attribute.GetValue<string>());
                }
                return false;
            }
            return false;
        }

        private bool Matches(string input)
        {
            return input != null && Regex.IsMatch(input, _value, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        /// <summary>
        /// The object's place in its tree, written as /name[@key='value'] steps from the root.
        /// </summary>
        internal static string GetXPath(fy.SyncItem item)
        {
            StringBuilder path = new StringBuilder();
            for (fy.SyncItem current = item; current != null; current = current.Parent)
            {
                StringBuilder step = new StringBuilder("/");
                step.Append(current.Name);
                if (current.KeyAttribute != null)
                {
                    step.Append("[@").Append(current.KeyAttribute.Name).Append("='").Append(current.KeyAttribute.GetValue<string>()).Append("']");
                }
                path.Insert(0, step.ToString());
            }
            return path.ToString();
        }
    }
}
