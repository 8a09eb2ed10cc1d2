/*
 * Keeps a map from int keys to long values in ascending key order, and writes it to or reads it
 * from a stream in a flat binary form. Each entry takes 12 bytes, a 4-byte key followed by an
 * 8-byte value, and a 4-byte -1 ends the list. Both bytes and order come from BitConverter, so
 * they follow the machine's endianness. For example, a map holding key 3 with value 10 saves as 16
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace OffsetTables
{
    /// @exclude
    internal class IntLongMap
    {
        private SortedList<int, long> offsetMap;

        /// @exclude
        public IntLongMap()
        {
            offsetMap = new SortedList<int, long>();
        }

        /// @exclude
        public void Clear()
        {
            offsetMap.Clear();
        }
        /// @exclude
        public void Add(int field, long value)
        {
            // The indexer overwrites an existing key, so adding a duplicate replaces its value
            // instead of throwing.
            offsetMap[field] = value;
        }

        /// @exclude
        public bool TryGet(int field, out long value)
        {
            return offsetMap.TryGetValue(field, out value);
        }

        /// @exclude
        public int Count
        {
            get
            {
                return offsetMap.Count;
            }
        }

        /// @exclude
        public void Save(System.IO.Stream stream)
        {
            // SortedList enumerates in key order, so equal maps always save to identical bytes.
            foreach (KeyValuePair<int, long> entry in offsetMap)
            {
                stream.Write(BitConverter.GetBytes(entry.Key), 0, 4);
                stream.Write(BitConverter.GetBytes(entry.Value), 0, 8);
            }
            // The -1 terminator means an entry whose key is -1 would end Load at that point, so
            // stored keys must differ from -1.
            stream.Write(BitConverter.GetBytes(-1), 0, 4);
        }

        /// @exclude
        public void Load(System.IO.Stream stream)
        {
            // Load replaces the current contents instead of merging with them.
            Clear();
            while (true)
            {
                Int32 key = BitConverter.ToInt32(Streams.StreamHelper.ReadExactBytes(stream, 4), 0);
                if (key == -1)
                {
                    break;
                }
                Int64 value = BitConverter.ToInt64(Streams.StreamHelper.ReadExactBytes(stream, 8), 0);
                // SortedList.Add throws if a key repeats, so a stream with duplicate keys fails to
                // load.
                offsetMap.Add(key, value);
            }
        }

        /// @exclude
        public IEnumerable<KeyValuePair<int, long>> Entries
        {
            // Returns the live sorted list, so enumerating it while Add or Load runs is not
            // allowed.
            get { return offsetMap; }
        }
    }
}
