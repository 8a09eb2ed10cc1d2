using System.Collections.Generic;

namespace fi
{
    /// <summary>
    /// A list kept in the order of its comparer: Add inserts each item at its place, so
    /// BinarySearch finds it.
    /// </summary>
    internal class SortedItemList<T>
    {
        private readonly List<T> _items = new List<T>();
        private readonly IComparer<T> _comparer;

        public SortedItemList(IComparer<T> comparer)
        {
            _comparer = comparer;
        }

        public T this[int index]
        {
            get { return _items[index]; }
        }

        /// <summary>
        /// The index of the item; when absent, the bitwise complement of the index it would take.
        /// </summary>
        public int BinarySearch(T item)
        {
            return _items.BinarySearch(item, _comparer);
        }

        public void Add(T item)
        {
            int index = BinarySearch(item);
            _items.Insert(index < 0 ? ~index : index, item);
        }
    }
}
