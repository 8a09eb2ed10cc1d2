using System;
using System.Threading;

namespace tr
{
    /// <summary>
    /// The asynchronous state of one request to the remote agent, as the web host waits on it: it
    /// completes when the handler ends the request, or, for a request kept open as a trace
    /// connection, when that connection is released.
    /// </summary>
    internal class ConnectionInfo : IAsyncResult
    {
        private readonly wa.ProjectInfo _context;
        private readonly AsyncCallback _callback;
        private readonly object _asyncState;
        private ManualResetEvent _waitHandle;
        private int _completed;

        public ConnectionInfo(wa.ProjectInfo context, AsyncCallback callback, object asyncState)
        {
            _context = context;
            _callback = callback;
            _asyncState = asyncState;
        }

        public wa.ProjectInfo Context
        {
            get { return _context; }
        }

        /// <summary>
        /// The request, as the trace connections name it.
        /// </summary>
        public wa.ProjectInfo Request
        {
            get { return _context; }
        }

        /// <summary>
        /// Starts the wait: until Complete, the request counts as running.
        /// </summary>
        public void StartAsync()
        {
            _waitHandle = new ManualResetEvent(false);
        }

        public bool CompletionSynchronous { get; set; }

        /// <summary>
        /// Ends the request once: signals the waiters and calls the host's callback.
        /// </summary>
        public void Complete()
        {
            if (Interlocked.Exchange(ref _completed, 1) != 0)
            {
                return;
            }
            if (_waitHandle != null)
            {
                _waitHandle.Set();
            }
            if (_callback != null)
            {
                _callback(this);
            }
        }

        /// <summary>
        /// Called when the trace connection over this request's response is disposed: the request
        /// kept open for it ends.
        /// </summary>
        public void Release()
        {
            Complete();
        }

        public object AsyncState
        {
            get { return _asyncState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _waitHandle; }
        }

        public bool CompletedSynchronously
        {
            get { return CompletionSynchronous; }
        }

        public bool IsCompleted
        {
            get { return _completed != 0; }
        }
    }
}
