/*
 * Read-only, forward-only stream over the byte buffers that StringAsBufferEnumerator produces from
 * a sequence of strings and a separator. Only Read does work: it serves bytes from the current
 * buffer and moves to the next buffer when that one is used up. Seeking, writing, Flush, Length
 * and Position all throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace tn
{
    internal class StringStreamAdapter : Stream
    {
        /// <summary>
        /// Count of bytes of the current buffer that have not yet been read.
        /// </summary>
        private int remaining;
        private Microsoft.Web.Deployment.ReadOnlyStreamFromStrings.StringAsBufferEnumerator buffers;

        public StringStreamAdapter(IEnumerator<string> strings, string separator)
        {
            buffers = new Microsoft.Web.Deployment.ReadOnlyStreamFromStrings.StringAsBufferEnumerator(strings, separator);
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

        public override void Flush()
        {
            throw new NotSupportedException();
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Skips empty buffers; it returns 0 only when the enumerator has no buffers left.
            while (remaining <= 0)
            {
                if (!buffers.MoveNext())
                {
                    return 0;
                }
                remaining = buffers.Current.Length;
            }

            // One call copies from a single buffer, so it can return fewer than count bytes before
            // the end. For example, with a 10-byte buffer and count 4, the reads return 4 bytes
            // from offset 0, 4 bytes from offset 4, then 2 bytes from offset 8.
            int toCopy = (count > remaining) ? remaining : count;
            int sourceOffset = buffers.Current.Length - remaining;
            Array.Copy(buffers.Current, sourceOffset, buffer, offset, toCopy);
            remaining -= toCopy;
            return toCopy;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The enumerator is disposed once and set to null, and the base Dispose runs even if that
        /// disposal throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && buffers != null)
                {
                    buffers.Dispose();
                    buffers = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
