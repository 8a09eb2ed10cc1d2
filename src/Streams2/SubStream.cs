/*
 * Exposes a window of size bytes, starting at offset start in another stream, as a forward-only
 * read. It tracks its own position from zero and seeks the underlying stream to start plus that
 * position before every read. Length is the window size, and seeking, writing, flushing and
 * position access all throw. The underlying stream must support seeking, and disposing this stream
 * leaves it open.
 */
namespace Streams2
{
	using System;
	using System.IO;

	/// <summary>
	/// read-only stream over a range of an underlying stream
	/// </summary>
	class SubStream : System.IO.Stream
	{
		private long length;
		/// <summary>
		/// Bytes read so far within the window. Only Read advances it, since Position itself
		/// throws.
		/// </summary>
		private long position;
		/// <summary>
		/// A uint, so the window can begin no further than uint.MaxValue bytes into the underlying
		/// stream.
		/// </summary>
		private uint start;
		private Stream underlyingStream;
		public SubStream(uint start, uint size, Stream underlyingStream)
		{
			this.underlyingStream = underlyingStream;
			length = size;
			this.start = start;
		}

		//
		// Summary:
		//     Gets a value indicating whether the current stream supports reading.
		//
		// Returns:
		//     true if the stream supports reading; otherwise, false.
		public override bool CanRead
		{
			get
			{
				return true;
			}
		}
		//
		// Summary:
		//     Gets a value indicating whether the current stream supports seeking.
		//
		// Returns:
		//     true if the stream supports seeking; otherwise, false.
		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}
		//
		// Summary:
		//     Gets a value indicating whether the current stream supports writing.
		//
		// Returns:
		//     true if the stream supports writing; otherwise, false.
		public override bool CanWrite
		{
			get
			{
				return false;
			}
		}
		//
		// Summary:
		//     Gets the length in bytes of the stream.
		//
		// Returns:
		//     A long value representing the length of the stream in bytes.
		public override long Length
		{
			get
			{
				return length;
			}
		}
		//
		// Summary:
		//     Gets or sets the position within the current stream.
		//
		// Exceptions:
		//   System.NotSupportedException:
		//     The stream does not support seeking.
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
		//
		// Summary:
		//     Sets the position within the current stream.
		//
		// Exceptions:
		//   System.NotSupportedException:
		//     The stream does not support seeking.
		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}
		//
		// Summary:
		//     Sets the length of the current stream.
		//
		// Exceptions:
		//   System.NotSupportedException:
		//     The stream does not support both writing and seeking.
		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}
		//
		// Summary:
		//     Reads a sequence of bytes from the current stream and advances the position
		//     within the stream by the number of bytes read.
		//
		// Parameters:
		//   buffer:
		//     An array of bytes. When this method returns, the buffer contains the specified
		//     byte array with the values between offset and (offset + count - 1) replaced
		//     by the bytes read from the current source.
		//
		//   offset:
		//     The zero-based byte offset in buffer at which to begin storing the data read
		//     from the current stream.
		//
		//   count:
		//     The maximum number of bytes to be read from the current stream.
		//
		// Returns:
		//     The total number of bytes read into the buffer. This can be less than the number
		//     of bytes requested if that many bytes are not currently available, or zero (0)
		//     if the end of the stream has been reached.
		public override int Read(byte[] buffer, int offset, int count)
		{
			// Clamps the request to what is left. For example, length 100, position 90 and count
			// 32 give count 10. At the end count becomes 0, and 0 is returned without touching the
			// underlying stream.
			if (position + count > length)
			{
				count = (int)(length - position);
			}
			if (count <= 0)
			{
				return 0;
			}
			// always use aboslute position to avoid dealing with adjusting relative position
			// just in case read operation is delayed for inherent streaming nature
			underlyingStream.Seek(start + position, SeekOrigin.Begin);
			int readLength = underlyingStream.Read(buffer, offset, count);
			// Advances by what the underlying stream actually returned, which may be less than
			// count.
			position += readLength;
			return (readLength);
		}
		//
		// Summary:
		//     Writes a sequence of bytes to the current stream.
		//
		// Exceptions:
		//   System.NotSupportedException:
		//     The stream does not support writing.
		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}
	}
}
