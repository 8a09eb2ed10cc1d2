/*
 * Buffers an input stream into a temporary file at construction, then serves it as a forward-only,
 * read-only stream. The constructor copies the input into a TempFileWriter's write stream and
 * disposes that write stream even if the copy throws. The first Read opens a read stream over the
 * temp file, and later reads continue from that same stream. Dispose closes the read stream, then
 * the temp file writer, then calls the base.
 */
namespace PayloadStreams
{
  using System;
  using System.IO;
  using App.Temp;
  using Streams;

  internal class PayloadReadStream : Stream
  {    
    private TempFileWriter backingStream;
    private Stream compressedStreamWrapper;

    /// <summary>
    /// The input stream is not disposed here; only the write stream opened on the temp file is.
    /// </summary>
    public PayloadReadStream(Stream inputStream)
    {
      this.backingStream = new TempFileWriter(".payload");
      Stream writeStream = this.backingStream.GetWriteStream();
      try
      {
        StreamHelper.CopyStream(inputStream, writeStream);
      }
      finally
      {
        if (writeStream != null)
        {
          ((IDisposable)writeStream).Dispose();
        }
      }
    }

    /// <summary>
    /// The read stream over the temp file is closed before the writer that owns the file is
    /// disposed. Each field is nulled afterwards, so a repeated Dispose skips it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          if (this.compressedStreamWrapper != null)
          {
            this.compressedStreamWrapper.Dispose();
            this.compressedStreamWrapper = null;
          }

          if (this.backingStream != null)
          {
            this.backingStream.Dispose();
            this.backingStream = null;
          }
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }


    public override bool CanRead
    {
      get { return true; }
    }

    public override bool CanSeek
    {
      get { return false; }
    }

    public override bool CanWrite
    {
      get { return false; }
    }

    /// <summary>
    /// Length, Position, Flush, Seek and SetLength all throw NotSupportedException, so callers can
    /// only read sequentially.
    /// </summary>
    public override long Length
    {
      get { throw new NotSupportedException(); }
    }

    public override long Position
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public override void Flush()
    {
      throw new NotSupportedException();
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
      throw new NotSupportedException();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      return this.CompressedStreamWrapper.Read(buffer, offset, count);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      throw new NotSupportedException();
    }
    // Dont create a read stream on top of the backing stream until you actually need it.  
    private Stream CompressedStreamWrapper
    {
      get
      {
        if (compressedStreamWrapper == null)
        {          
          compressedStreamWrapper = backingStream.GetFileReadStream();          
        }
        return compressedStreamWrapper;
      }
    }
  }
}
