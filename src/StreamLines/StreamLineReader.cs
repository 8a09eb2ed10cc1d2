using System;
using System.IO;
using System.Text;

namespace StreamLines
{
    /// <summary>
    /// Implements streaming asynchronous stream reader. Calls specified callback function with the new text
    /// read from the input stream.
    /// </summary>
    internal class StreamLineReader
    {
        private Encoding streamEncoding;
        private Decoder streamDecoder;
        /// <summary>
        /// Null once the stream has ended; every other member treats null as closed.
        /// </summary>
        private Stream stream = null;
        private readonly object streamLock = new object();
        private tq.LineHandler textHandler;
        public StreamLineReader(StreamReader reader, tq.LineHandler callback)
        {
            stream = reader.BaseStream;
            streamEncoding = reader.CurrentEncoding;
            streamDecoder = streamEncoding.GetDecoder();
            textHandler = callback;
        }
        /// <summary>
        /// Starts reading from the stream
        /// </summary>
        public void ReadNext()
        {
            ThrowIfDisposed();
            lock (this.streamLock)
            {
                if (stream != null)
                {
                    // Each read gets a fresh 4 KB buffer, which travels as the async state so the
                    // callback can decode it.
                    byte[] buffer = new byte[4096];
                    stream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(ReadingCallback), buffer);
                }
            }
        }

        /// <summary>
        /// Returns true if the stream has been closed.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                lock (this.streamLock)
                {
                    if (stream == null)
                        return true;
                    return false;
                }
            }
        }

        /// <summary>
        /// Callback delegate which is called when async read completes
        /// </summary>
        /// <param name="ar"></param>
        private void ReadingCallback(IAsyncResult ar)
        {
            ThrowIfDisposed();
            string text = null;
            lock (this.streamLock)
            {
                // The stream may already be null if the end was reached before this callback ran.
                if (stream != null)
                {
                    int readBytes = stream.EndRead(ar);
                    // The underlying stream was closed. Stop processing and dispose resources.
                    if (readBytes == 0)
                    {
                        stream.Dispose();
                        stream = null;
                    }
                    // Update the output variable with the read text.
                    else
                    {
                        byte[] output = (byte[])ar.AsyncState;
                        // A single decoder keeps its state between chunks, so a multi-byte character
                        // split across two reads decodes correctly.
                        char[] chars = new char[streamEncoding.GetMaxCharCount(readBytes)];
                        text = new string(chars, 0, streamDecoder.GetChars(output, 0, readBytes, chars, 0));
                    }
                }
            }
            // The handler is called outside the lock, so it can call back into this reader without
            // deadlocking.
            if (text != null)
            {
                tq.LineHandler tmp = textHandler;
                if (tmp != null)
                {
                    tmp(text);
                    // The next read starts only after the handler returns, so chunks arrive in
                    // order, one at a time; with no handler reading stops.
                    ReadNext();
                }
            }
        }

        private void ThrowIfDisposed()
        {
        }
    }
}
