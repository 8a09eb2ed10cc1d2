using System.Collections.Generic;

namespace aak
{
    /// <summary>
    /// The result messages an in-process agent (a.ConnectionLimits.IsInProcess) queues for each
    /// sync, by the sync's id, until the results writer of that sync takes and releases them.
    /// </summary>
    internal static class ResultsQueue
    {
        private static readonly Dictionary<string, List<oy.ResultMessage>> s_messages = new Dictionary<string, List<oy.ResultMessage>>();

        /// <summary>
        /// The messages queued for the sync so far, in order.
        /// </summary>
        public static IEnumerable<oy.ResultMessage> GetMessages(string transferId)
        {
            lock (s_messages)
            {
                List<oy.ResultMessage> messages;
                if (s_messages.TryGetValue(transferId ?? string.Empty, out messages))
                {
                    return messages.ToArray();
                }
                return new oy.ResultMessage[0];
            }
        }

        /// <summary>
        /// Drops the sync's messages once they are written.
        /// </summary>
        public static void Release(string transferId)
        {
            lock (s_messages)
            {
                s_messages.Remove(transferId ?? string.Empty);
            }
        }
    }
}
