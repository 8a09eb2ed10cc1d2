using System;
using System.Collections.Generic;
using SettingPairs;

namespace rm
{
    /// <summary>
    /// The properties to set on one application pool when the changes are committed, one value a
    /// name (compared without case): a later value for a name replaces the earlier one.
    /// </summary>
    internal class PersistableWrapper
    {
        private readonly List<NameValuePair> _properties = new List<NameValuePair>();

        internal PersistableWrapper(NameValuePair property)
        {
            ChangeProp(property);
        }

        internal void ChangeProp(NameValuePair property)
        {
            _properties.RemoveAll(p => string.Equals(p.Name, property.Name, StringComparison.OrdinalIgnoreCase));
            _properties.Add(property);
        }

        internal IEnumerable<NameValuePair> Properties
        {
            get { return _properties; }
        }
    }
}
