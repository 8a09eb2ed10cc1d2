namespace SetCollections
{
    using System.Collections.Generic;               // GenericEqualityComparer<T>

    /// <summary>
    /// Simple class to create a set from a list
    /// </summary>
    internal class SetCollection<T> : IEnumerable<T>
    {
        /// <summary>
        /// Only the keys matter; every stored value is 1.
        /// </summary>
        private Dictionary<T, int> _dictionary;

        /// <summary>
        /// Create a empty set
        /// </summary>
        /// <param name="comparer"></param>
        public SetCollection(IEqualityComparer<T> comparer)
        {
            _dictionary = new Dictionary<T, int>(comparer);
        }

        /// <summary>
        /// Create a set from a list
        /// </summary>
        public SetCollection(IList<T> list, IEqualityComparer<T> comparer)
        {
            _dictionary = new Dictionary<T, int>(comparer);
            // Duplicates under the comparer keep the first occurrence, and nothing throws.
            foreach (T name in list)
            {
                // make sure there are no duplicate entry in the list.
                if (!_dictionary.ContainsKey(name))
                {
                    _dictionary.Add(name, 1);
                }
            }
        }

        /// <summary>
        /// Return true, if t is in the set
        /// </summary>
        /// <param name="t"></param>
        public bool Contains(T t)
        {
            return _dictionary.ContainsKey(t);
        }

        /// <summary>
        /// Enumerate all name in the set
        /// </summary>
        public IEnumerable<T> Items
        {
            get { return _dictionary.Keys; }
        }

        /// <summary>
        /// Add t to the set
        /// We use a dummy dictionary entry value here
        /// </summary>
        public void Add(T t)
        {
            // Throws if t is already present; use SetItem to add without checking.
            _dictionary.Add(t, 1);
        }

        /// <summary>
        /// Update/set  t in the set
        /// We use a dummy dictionary entry value here
        /// </summary>
        public void SetItem(T t)
        {
            // Adds t, or leaves it in place if already present, without throwing.
            _dictionary[t] = 1;
        }

        /// <summary>
        /// remove t from the set
        /// </summary>
        /// <param name="t"></param>
        public bool RemoveItem(T t)
        {
            return _dictionary.Remove(t);
        }

        /// <summary>
        /// get the total set size
        /// </summary>
        public int Count
        {
            get { return _dictionary.Count; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _dictionary.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

}
