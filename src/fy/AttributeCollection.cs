/*
 * Keeps a sync object's attributes in a list, so they keep their order, and finds them by a
 * case-sensitive name match, one attribute per name.
 */
using System.Collections;
using System.Collections.Generic;
using ml;

namespace fy
{
    /// <summary>
    /// The attributes of a sync object, in the order its provider reported them, found by name.
    /// </summary>
    public class AttributeCollection : IEnumerable<ConfigAttribute>
    {
        private readonly List<ConfigAttribute> _attributes = new List<ConfigAttribute>();

        internal AttributeCollection(IEnumerable<ConfigAttribute> attributes)
        {
            // Goes through Set, so a repeated name replaces the earlier one in its place: a=1,
            // b=2, a=3 leaves a=3, b=2.
            foreach (ConfigAttribute attribute in attributes)
            {
                Set(attribute);
            }
        }

        public int Count
        {
            get { return _attributes.Count; }
        }

        public ConfigAttribute this[string name]
        {
            get
            {
                ConfigAttribute attribute;
                // Unlike TryGetValue, the indexer throws KeyNotFoundException for an unknown name.
                if (!TryGetValue(name, out attribute))
                {
                    throw new KeyNotFoundException(name);
                }
                return attribute;
            }
        }

        public bool TryGetValue(string name, out ConfigAttribute attribute)
        {
            // Linear scan with ordinal, case-sensitive equality; the out value is null when
            // nothing matches.
            attribute = _attributes.Find(a => a.Name == name);
            return attribute != null;
        }

        /// <summary>
        /// Adds the attribute, or replaces the one of the same name in its place.
        /// </summary>
        internal void Set(ConfigAttribute attribute)
        {
            int index = _attributes.FindIndex(a => a.Name == attribute.Name);
            if (index < 0)
            {
                _attributes.Add(attribute);
            }
            else
            {
                _attributes[index] = attribute;
            }
        }

        public IEnumerator<ConfigAttribute> GetEnumerator()
        {
            return _attributes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
