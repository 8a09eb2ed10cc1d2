/*
 * Keeps a sorted set of chunk ids, each paired with a ContentRootEmptyMessage, and serializes it
 * as 4-byte integers followed by a -1 terminator. WriteIndex writes the keys in ascending order
 * and then the terminator. ReadIndex clears the set and rebuilds it, creating a new
 * ContentRootEmptyMessage for each id it reads.
 */
namespace SerializedIndex
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using ze;

    internal class ObjectIndex
    {
        /// <summary>
        /// Because this value ends the list, an entry with id -1 would cut the index short when it
        /// is read back.
        /// </summary>
        private const int EndOfIndex = -1;

        private SortedList<int, ContentRootEmptyMessage> Chunks;

        public ObjectIndex()
        {
            this.Chunks = new SortedList<int, ContentRootEmptyMessage>();
        }

        public void ClearEntries()
        {
            this.Chunks.Clear();
        }

        public void AddEntry(ContentRootEmptyMessage chunk)
        {
            // The chunk's Id is the key, so adding a duplicate id makes SortedList throw
            // ArgumentException.
            this.Chunks.Add(chunk.Id, chunk);
        }

        public bool ContainsId(int chunkIndex)
        {
            return this.Chunks.ContainsKey(chunkIndex);
        }

        public int EntryCount
        {
            get { return this.Chunks.Count; }
        }

        public void WriteIndex(Stream outputStream)
        {
            foreach (int index in this.Chunks.Keys)
            {
                // BitConverter uses machine byte order. For example, on a little-endian machine id
                // 5 is written as 05 00 00 00.
                outputStream.Write(BitConverter.GetBytes(index), 0, sizeof(int));
            }
            outputStream.Write(BitConverter.GetBytes(EndOfIndex), 0, sizeof(int));
        }

        public void ReadIndex(Stream inputStream)
        {
            this.ClearEntries();

            byte[] chunkIndexBytes = new byte[sizeof(int)];
            while (true)
            {
                for (int i = 0; i < sizeof(int); ++i)
                {
                    // ReadByte returns -1 at end of stream, which casts to 0xFF. Four such bytes
                    // form the int -1, so a fully exhausted stream ends the loop like the
                    // terminator.
                    chunkIndexBytes[i] = (byte)inputStream.ReadByte();
                }

                int chunkIndex = BitConverter.ToInt32(chunkIndexBytes, 0 /* start index */);
                if (chunkIndex == EndOfIndex)
                {
                    break;
                }

                this.Chunks.Add(chunkIndex, new ContentRootEmptyMessage(chunkIndex));
            }
        }

        public IEnumerable<ContentRootEmptyMessage> Entries
        {
            get { return this.Chunks.Values; }
        }
    }
}
