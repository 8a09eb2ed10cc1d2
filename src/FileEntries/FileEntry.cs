/*
 * Represents a file entry whose last write time and size are fixed by the caller at construction
 * rather than read from disk; Label is the last segment of FilePath.
 */
using System;

namespace FileEntries
{
    internal sealed class FileEntry : FileSystem4.FileEntry
    {
        private long _size;
        private DateTime _lastWriteTime;

        public FileEntry(string path, DateTime lastWriteTime, long size)
            : base(path)
        {
            _lastWriteTime = lastWriteTime;
            _size = size;
        }

        public override string Label
        {
            get
            {
                // Path.GetFileName returns "c.txt" for "a\b\c.txt" and an empty string when
                // FilePath ends with a separator.
                return System.IO.Path.GetFileName(FilePath);
            }
        }

        public DateTime LastWriteTime2
        {
            get
            {
                return _lastWriteTime;
            }
        }

        public long Size2
        {
            get
            {
                return _size;
            }
        }
    }
}
