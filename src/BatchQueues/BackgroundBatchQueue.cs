/*
 * Runs one background thread that regularly sweeps queued TraceConnection objects and disposes the
 * ones it treats as hung. Enqueue only appends to the pending collector under syncRoot. Each pass,
 * the worker swaps that collector out, merges it with the current one and inspects the list that
 * current held before. A connection that is not ReusedConnection is logged at Critical and
 * disposed once its ProtocolVersion is at least 6 and ConnectionRegistry.Remove succeeds for its
 * MachineName.
 */
using System;
using System.Threading;
using App.TraceHelpers;
using Deployment.Connections;
using Deployment.Resources;
using Keys;
using ThrottledStreams;

namespace BatchQueues
{
    internal class BackgroundBatchQueue
    {
        private sb.MessageCollector current;
        private sb.MessageCollector pending;
        private object syncRoot;
        private Thread worker;

        public BackgroundBatchQueue()
        {
            this.current = new sb.MessageCollector();
            this.pending = new sb.MessageCollector();
            this.syncRoot = new object();
            // start the thread
            this.worker = new Thread(new ThreadStart(this.ProcessQueue));
            // IsBackground keeps this endless loop from holding the process open at shutdown.
            this.worker.IsBackground = true;
            this.worker.Start();
        }
        
        public void Enqueue(TraceConnection connection)
        {
            lock(this.syncRoot)
            {
                this.pending.Add(connection);
            }
        }

        /// <summary>
        /// The loop has no exit path. Each pass sleeps, drains pending, rebuilds current and then
        /// ages the list that current held before.
        /// </summary>
        private void ProcessQueue()
        {
            int count = 0;

            while(true)
            {
                Thread.Sleep(ThrottledStream.TickInterval / 6);

                sb.MessageCollector tmp;

                // The lock covers only the swap, so Enqueue waits for a reference exchange at
                // most. Anything added after the swap lands in the fresh collector and is picked
                // up on the next pass.
                lock(this.syncRoot)
                {
                    tmp = this.pending;
                    this.pending = new sb.MessageCollector();
                }

                sb.MessageCollector newList = new sb.MessageCollector();
                newList.AddRange(tmp.GetCopy());

                sb.MessageCollector oldList = this.current;
                // count runs 0, 1, 2, 0 and so on. Every third pass reads current through GetCopy,
                // and the other two passes read it through GetMessages.
                if(count == 0)
                {
                    newList.AddRange(this.current.GetCopy());
                }
                else
                {
                    newList.AddRange(this.current.GetMessages());
                }

                this.current = newList;

                // Walks the list current held before this pass. ProtocolVersion is incremented
                // through e before the hung check compares it against 6.
                foreach(TraceConnection connection in oldList.GetCopy())
                {
                    TraceConnection e = connection;
                    ++e.ProtocolVersion;
                    if(!connection.ReusedConnection && (connection.ProtocolVersion >= 6) && rl.ConnectionRegistry.Remove(connection.MachineName))
                    {
                        // this message has hung
                        string traceId = connection.ClientId;
                        string sessionId = connection.SessionId;
                        KeyCode errorCode = KeyCode.Undefined;
                        TraceHelper.LogErrorWithContext(traceId, sessionId, errorCode.ToString(), vz.LogLevel.Critical, an.StringFormatter.Format(StringResources.RequestRemovedFromSharedTraceTable, new object[] { connection.MachineName }));

                        try
                        {
                            connection.Dispose();
                        }
                        catch(Exception ex)
                        {
                            TraceHelper.LogError(vz.LogLevel.Verbose, an.StringFormatter.Format(StringResources.SerializationException, new object[] { ex }));
                        }
                    }
                }

                count = (++count) % 3;
            }
        }
    }
}
