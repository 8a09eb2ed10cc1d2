using System.Collections.Generic;
using Deployment.Connections;

namespace sb {

    /// <summary>
    /// Collects trace connections in the order they were added; GetMessages returns the live list.
    /// </summary>
    internal class MessageCollector {
        private List<TraceConnection> messages = new List<TraceConnection>();

        public MessageCollector() {
        }

        public void Add(TraceConnection message) {
            messages.Add(message);
        }

        public void AddRange(IEnumerable<TraceConnection> items) {
            messages.AddRange(items);
        }

        public IEnumerable<TraceConnection> GetMessages() {
            return messages;
        }

        /// <summary>
        /// A copy of the list, which the caller may walk while the collector changes.
        /// </summary>
        public IEnumerable<TraceConnection> GetCopy() {
            return messages.ToArray();
        }
    }
}
