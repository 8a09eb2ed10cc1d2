/*
 * Keeps a script's statements in the order they were added and hands them out in that order.
 */
using System.Collections;
using System.Collections.Generic;

namespace ef
{
    /// <summary>
    /// The statements of a script, in order.
    /// </summary>
    internal class ScriptCollection<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        internal void Add(IEnumerable<T> items)
        {
            // Appends a whole batch after what is already there; nothing is removed or checked for
            // repeats.
            _items.AddRange(items);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
