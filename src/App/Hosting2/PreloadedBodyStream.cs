/*
 * Presents an HTTP request body as a forward-only, read-only stream. Bytes the worker request has
 * already preloaded are served first, then further reads go to ReadEntityBody. Length, Position,
 * seeking, writing and Flush all throw NotSupportedException.
 */
using System;
using System.Web;
using System.IO;

namespace App.Hosting2
{
    class PreloadedBodyStream : Stream
    {
        HttpWorkerRequest workerRequest;
        int preloadedRemaining;
        byte[] preloadedBody;

        public PreloadedBodyStream(HttpWorkerRequest wr)
        {
            this.workerRequest = wr;
            this.preloadedRemaining = wr.GetPreloadedEntityBodyLength();
            // A length of -1 means nothing was preloaded, so the buffer is never fetched and reads
            // go straight to the worker request.
            if (this.preloadedRemaining == -1)
            {
                this.preloadedRemaining = 0;
            }
            else
            {
                this.preloadedBody = this.workerRequest.GetPreloadedEntityBody();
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

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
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

        /// <summary>
        /// A single call reads from only one source, so a count larger than the preloaded remainder
        /// returns short and the next call continues from the worker request. A count of 0 returns
        /// 0 without touching either source.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int bytesRead;
            if (count == 0)
            {
                bytesRead = 0;
            }
            else if (this.preloadedRemaining > 0)
            {
                bytesRead = this.preloadedRemaining;
                if (bytesRead > count)
                {
                    bytesRead = count;
                }

                // The start index is the buffer length minus what remains. E.g. 100 preloaded
                // bytes read with counts 40 and 100 copy indexes 0 to 39, then 40 to 99, returning
                // 40 then 60.
                Array.Copy(this.preloadedBody, this.preloadedBody.Length - this.preloadedRemaining, buffer, offset, bytesRead);
                this.preloadedRemaining -= bytesRead;
            }
            else
            {
                //reads count if alloweds
                bytesRead = this.workerRequest.ReadEntityBody(buffer, offset, count);
            }

            return bytesRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
    }
}
