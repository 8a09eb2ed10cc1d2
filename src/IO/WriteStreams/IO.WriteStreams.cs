using System;
using System.IO;

namespace IO.WriteStreams
{
    // Summary:
    //     Provides access to the write stream.
    interface WriteStreamProvider : IDisposable
    {
        // Summary:
        //     Gets the stream that can be used to write to the file.
        //
        // Returns:
        //     Stream that has write access.
        Stream GetWriteStream();
    }
}
