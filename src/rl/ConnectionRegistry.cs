using System.Collections.Generic;
using XmlTracing;

namespace rl
{
    /// <summary>
    /// The trace connections that Background requests keep open, by the id of the sync they
    /// serve, until that sync's request takes its connection or the connection is dropped as hung.
    /// </summary>
    internal static class ConnectionRegistry
    {
        private static readonly Dictionary<string, XmlTraceWriter> s_connections = new Dictionary<string, XmlTraceWriter>();

        public static void Register(XmlTraceWriter connection)
        {
            lock (s_connections)
            {
                s_connections[connection.MachineName ?? string.Empty] = connection;
            }
        }

        /// <summary>
        /// Takes the connection registered under the id out of the registry: a trace connection
        /// serves one sync request.
        /// </summary>
        public static bool TryGet(string transferId, out XmlTraceWriter connection)
        {
            lock (s_connections)
            {
                if (s_connections.TryGetValue(transferId ?? string.Empty, out connection))
                {
                    s_connections.Remove(transferId ?? string.Empty);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Drops the connection registered under the id; false when none was (a sync took it).
        /// </summary>
        public static bool Remove(string transferId)
        {
            lock (s_connections)
            {
                return s_connections.Remove(transferId ?? string.Empty);
            }
        }
    }
}
