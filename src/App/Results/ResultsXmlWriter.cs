/*
 * Sends the result messages queued for one machine as XML over a trace connection. WriteConnection
 * takes its connection info as an untyped state, opens a writer that starts a "results" element,
 * writes the text of each Write message raw and flushes on each Flush message. Dispose then closes
 * the writer, disposes the connection and releases that machine's queue, in that order.
 */
using System.Text;
using System.Xml;
using Deployment.Connections;

namespace App.Results
{
    internal class ResultsXmlWriter : TraceConnection
    {
        private XmlWriter _writer;

        private ResultsXmlWriter(tr.ConnectionInfo connection) : base(connection)
        {
            // Flushing at once puts the opening results element into Buffer before any message is
            // written.
            _writer = new XmlTextWriter(Buffer, Encoding.UTF8);
            _writer.WriteStartElement("results");
            _writer.Flush();
        }

        public override void Dispose()
        {
            // Nulling the field before Close makes a repeated Dispose skip the writer, while
            // base.Dispose and the queue release still run each time. Close also ends the open
            // results element.
            XmlWriter writer = _writer;
            _writer = null;
            if (writer != null)
            {
                writer.Close();
            }
            base.Dispose();
            aak.ResultsQueue.Release(MachineName);
        }

        internal static void WriteConnection(object state)
        {
            using (ResultsXmlWriter resultsWriter = new ResultsXmlWriter(state as tr.ConnectionInfo))
            {
                foreach (oy.ResultMessage message in aak.ResultsQueue.GetMessages(resultsWriter.MachineName))
                {
                    ub.ResultMessageKind kind = message.Kind;
                    if (kind == ub.ResultMessageKind.Write)
                    {
                        // The text is written unescaped, so each message must already be
                        // well-formed XML.
                        resultsWriter.Writer.WriteRaw(message.Text);
                    }
                    else if (kind == ub.ResultMessageKind.Flush)
                    {
                        resultsWriter.Writer.Flush();
                    }
                }
            }
        }

        private XmlWriter Writer
        {
            get { return _writer; }
        }
    }
}
