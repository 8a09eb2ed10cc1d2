/*
 * A read-only, non-seekable stream over another stream. A timer ticks at half of
 * ConnectionLimits.StreamIdleTime. When no Read has reached the inner stream for more than one
 * tick, each tick pulls one byte from the inner stream and queues it. Read hands out queued bytes
 * first, one per call, and only then reads the inner stream again and resets the idle count. All
 * shared state is guarded by _syncRoot. The timer stops at the end of the inner stream, on a read
 * error, or on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using App.TraceHelpers;
using Deployment.Resources;

namespace ThrottledStreams
{
    class ThrottledStream : Stream
    {
        private Stream _innerStream;
        private Timer _timer;
        /// <summary>
        /// Counts ticks since Read last went to the inner stream. Only Read resets it.
        /// </summary>
        private short _idleTicks;
        /// <summary>
        /// Bytes read by the timer and not yet returned, kept in arrival order.
        /// </summary>
        private LinkedList<byte> _pendingBytes;
        private object _syncRoot;

        public static int TickInterval
        {
            get { return a.ConnectionLimits.StreamIdleTime; }
        }

        public ThrottledStream(Stream innerStream)
        {
            _innerStream = innerStream;
            _pendingBytes = new LinkedList<byte>();
            _syncRoot = new object();

            using (mp.IdentityProvider.Impersonate())
            {
                // With a 1000 ms StreamIdleTime the timer ticks every 500 ms. The first background
                // read happens on the second idle tick, about 1000 ms after the last inner read.
                _timer = new Timer(TickInterval / 2);
                _timer.AutoReset = true;
                _timer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
                _timer.Start();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopTimer();
                if (_innerStream != null)
                {
                    _innerStream.Dispose();
                    _innerStream = null;
                }
            }
        }

        private void StopTimer()
        {
            // The field is cleared before disposal, so a later call from Dispose or from the tick
            // handler finds null and does nothing.
            IDisposable timer = _timer;
            _timer = null;
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            lock (_syncRoot)
            {
                _idleTicks++;
                // After Dispose, _innerStream is null and ticks do nothing.
                if (_idleTicks > 1 && _innerStream != null)
                {
                    int value = -1;
                    try
                    {
                        value = _innerStream.ReadByte();
                    }
                    catch (Exception ex)
                    {
                        // After an exception, value is still -1, so the end-of-stream branch below
                        // also runs. Its StopTimer call finds the timer already cleared.
                        StopTimer();
                        TraceHelper.LogError(vz.LogLevel.Verbose, an.StringFormatter.Format(StringResources.SerializationException, new object[] { ex }));
                    }

                    if (value == -1)
                    {
                        StopTimer();
                        return;
                    }

                    // At most one byte is queued per tick.
                    _pendingBytes.AddLast((byte)value);
                }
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

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (_syncRoot)
            {
                // Queued bytes come back before any new inner data, one per call even when count
                // is larger, so callers must loop. A zero count returns 0 and leaves the queue as
                // it is.
                if (_pendingBytes.First != null)
                {
                    if (count == 0)
                    {
                        return 0;
                    }

                    buffer[offset] = _pendingBytes.First.Value;
                    _pendingBytes.RemoveFirst();
                    return 1;
                }

                // Resetting the count means the timer needs two more idle ticks before reading
                // again. The inner Read runs under the lock, so a tick waits while it blocks.
                _idleTicks = 0;
                return _innerStream.Read(buffer, offset, count);
            }
        }
    }
}
