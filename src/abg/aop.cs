using System;
using System.Collections.Generic;

namespace abg
{
    /// <summary>
    /// A serializable table of values by key (App.FileCache.FileSystemTableCache's folders by
    /// file reference number): a key that is not there reads as null.
    /// </summary>
    [Serializable]
    internal class aop<TKey, TValue> where TValue : class
    {
        private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();

        /// <summary>
        /// Adds the value unless the key is there already, whose value stays.
        /// </summary>
        internal void Add(TKey key, TValue value)
        {
            if (!_items.ContainsKey(key))
            {
                _items.Add(key, value);
            }
        }

        /// <summary>
        /// Sets the value and returns the one it replaced, or null.
        /// </summary>
        internal TValue AddOrReplace(TKey key, TValue value)
        {
            TValue old = this[key];
            _items[key] = value;
            return old;
        }

        internal void Replace(TKey key, TValue value)
        {
            _items[key] = value;
        }

        internal void Remove(TKey key)
        {
            _items.Remove(key);
        }

        internal TValue this[TKey key]
        {
            get
            {
                TValue value;
                return _items.TryGetValue(key, out value) ? value : null;
            }
        }
    }
}
