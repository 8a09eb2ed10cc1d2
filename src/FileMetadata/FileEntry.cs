namespace FileMetadata
{
    using System;
    using System.IO;

    /// <summary>
    /// Immutable file metadata; LastWriteTime holds the time given to the constructor, which is
    /// meant to be UTC.
    /// </summary>
    public class FileEntry
    {
        private string name;
        private DateTime lastModifiedUtcTime;
        private long size;
        private FileAttributes attributes;

        /// <summary>
        /// The values are stored exactly as passed; nothing checks them or converts the time.
        /// </summary>
        internal FileEntry(string name, DateTime lastModifiedUtcTime, long size, FileAttributes attributes)
        {
            this.name = name;
            this.lastModifiedUtcTime = lastModifiedUtcTime;
            this.size = size;
            this.attributes = attributes;
        }

        /// <summary>
        /// name of the file
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// File Attributes such as IsFile, IsDirectory, IsArchive etc.
        /// </summary>
        public FileAttributes Attributes
        {
            get { return attributes; }
        }

        /// <summary>
        /// Size in bytes of the file
        /// </summary>
        public long Size
        {
            get { return size; }
        }

        /// <summary>
        /// Last modified UTC time
        /// </summary>
        public DateTime LastWriteTime
        {
            get { return lastModifiedUtcTime; }
        }
    }
}
