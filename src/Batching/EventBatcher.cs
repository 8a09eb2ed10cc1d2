/*
 * Collects DeploymentStreamWriter objects from any thread and, on a background thread, moves them
 * into a second queue twice per ThrottledStream tick. Enqueue and the background loop share
 * _trackerTryFlushLock only around the incoming queue, while _trackerTempQueue is touched only by
 * the background thread.
 */
using System.Threading;
using Items;
using Sync2;
using ThrottledStreams;

namespace Batching
{
    internal class EventBatcher
    {
        private ItemCollection _trackerIncomingMessages;
        private object _trackerTryFlushLock;
        private ItemCollection _trackerTempQueue;
        private Thread _backgroundThread;

        public EventBatcher()
        {
            _trackerIncomingMessages = new ItemCollection();
            _trackerTryFlushLock = new object();
            _trackerTempQueue = new ItemCollection();
            _backgroundThread = new Thread(new ThreadStart(TrackerBackgroundThreadRoutine));
            // A background thread does not keep the process alive, so the endless loop ends when
            // the process does.
            _backgroundThread.IsBackground = true;
            _backgroundThread.Start();
        }

        public void Enqueue(DeploymentStreamWriter addedObject)
        {
            lock (_trackerTryFlushLock) // Incoming queue can be swapped out
            {
                _trackerIncomingMessages.AddItem(addedObject);
            }
        }

        private void TrackerBackgroundThreadRoutine()
        {
            while (true)
            {
                Thread.Sleep(ThrottledStream.TickInterval / 2);

                // Swap out the incoming queue so that the lock is only held briefly.
                ItemCollection localQueue;
                lock (_trackerTryFlushLock)
                {
                    localQueue = _trackerIncomingMessages;
                    _trackerIncomingMessages = new ItemCollection();
                }

                // Builds a new collection, with the newest items first, and replaces the temp
                // queue rather than adding to it in place.
                ItemCollection bigQueue = new ItemCollection();
                bigQueue.AddItems(localQueue.GetCopy());
                bigQueue.AddItems(_trackerTempQueue.GetCopy());
                _trackerTempQueue = bigQueue;
            }
        }
    }
}
