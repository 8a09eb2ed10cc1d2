using System;
using System.IO;

namespace rz
{
    /// <summary>
    /// Somewhere to stage data before it is copied on (a temp file, or memory for small data);
    /// disposing it releases what it holds.
    /// </summary>
    internal interface WriteStreamProvider : IDisposable
    {
        /// <summary>
        /// A new stream to write the data to; it can be read back from its start.
        /// </summary>
        Stream GetWriteStream();
    }
}
