/*
 * Writes trace output as XML elements inside a root results element, through an XmlWriter over the
 * connection's Buffer. Every write takes SyncRoot and checks that the writer still exists; once
 * Dispose has cleared it, calls log a warning instead of writing. Operation events become action
 * elements, action parameters become actionParameter elements, and other events become trace
 * elements. Further methods write empty content roots, incomplete payload objects and exceptions.
 * Dispose closes the XML, then copies the temp-file output to the scratch stream or writes empty
 * results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using abj;
using an;
using App.Temp;
using App.TraceHelpers;
using Deployment.Connections;
using Deployment.Resources;
using Keys;
using Levels2;
using OffsetTables;
using SerializedIndex;
using Streams;
using TelemetryEvents;
using tr;
using Tracing2;
using Tracing3;
using vz;
using ze;

namespace XmlTracing
{
    /// <summary>
    /// Writes trace events as XML elements to the output of a trace connection.
    /// </summary>
    internal class XmlTraceWriter : TraceConnection
    {
        static string s_cannotWriteAction;
        static string s_cannotWriteActionParameter;

        private XmlWriter m_writer;
        private TempFileWriter m_destinationPipe;

        /// <summary>
        /// Both texts combine the TraceWriterError code name with a resource message, and both are
        /// later used as format strings. s_cannotWriteActionParameter reports a missing writer, and
        /// s_cannotWriteAction reports a failed keep-alive write.
        /// </summary>
        static XmlTraceWriter()
        {
            s_cannotWriteActionParameter = KeyCode.TraceWriterError.ToString() + " - " + StringResources.ObjectDisposed;
            s_cannotWriteAction = KeyCode.TraceWriterError.ToString() + " - " + StringResources.SerializationException;
        }

        protected XmlTraceWriter(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
            // The root element is opened and flushed at once, so its opening tag reaches Buffer
            // right away.
            m_writer = new XmlTextWriter(Buffer, System.Text.Encoding.UTF8);
            m_writer.WriteStartElement("results");
            m_writer.Flush();
        }

        internal XmlTraceWriter(string workingDir, string instancePath, string dataStreamPath) : base(workingDir, instancePath, dataStreamPath)
        {
            // This constructor routes output into a temporary file. BaseStream is set to the
            // file's write stream before the XML writer is created over Buffer, and the root
            // element is not flushed here.
            m_destinationPipe = new TempFileWriter(".traceOutput");
            BaseStream = m_destinationPipe.GetWriteStream();
            m_writer = new XmlTextWriter(Buffer, System.Text.Encoding.UTF8);
            m_writer.WriteStartElement("results");
        }

        public override bool WriteKeepAliveEvent()
        {
            // The message and level are built outside the lock. Nothing is written once Dispose
            // has cleared m_writer.
            string message = StringFormatter.Format(StringResources.KeepAliveTraceEventMessage, MachineName, Depth.Session);
            String level = TraceLevel.Verbose.ToString();
            lock (SyncRoot)
            {
                if(m_writer != null)
                {
                    try
                    {
                        Writer.WriteStartElement("trace");
                        Writer.WriteAttributeString("eventLevel", level);
                        Writer.WriteAttributeString("message", message);
                        Writer.WriteEndElement();
                        Writer.Flush();
                        return true;
                    }
                    catch(Exception e)
                    {
                        // A write failure is logged as a warning and reported as false, the same
                        // result as a closed writer.
                        TraceHelper.LogWarning(LogLevel.Trace, StringFormatter.Format(s_cannotWriteAction, e));
                    }
                }
            }
            return false;
        }

        public override void Dispose(Stream scratchFile)
        {
            try
            {
                lock (SyncRoot)
                {
                    // The field is cleared under the lock, so later calls see null and log rather
                    // than write. Close ends the open results element.
                    XmlWriter writer = m_writer;
                    m_writer = null;
                    if (writer != null)
                    {
                        writer.Close();
                    }
                }
            }
            finally
            {
                // The base is disposed even if closing the XML throws.
                base.Dispose();
            }

            // Only the temp-file constructor sets m_destinationPipe. Its contents are copied into
            // scratchFile and then the pipe is disposed. The ConnectionInfo path writes empty
            // results instead.
            if (m_destinationPipe != null)
            {
                using (Stream dataStream = m_destinationPipe.GetFileReadStream())
                {
                    StreamHelper.CopyStream(dataStream, scratchFile);
                }
                m_destinationPipe.Dispose();
            }
            else
            {
                TraceConnection.WriteEmptyResults(scratchFile);
            }
        }

        internal static XmlTraceWriter CreateWriter(ConnectionInfo connectionInfo)
        {
            return new XmlTraceWriter(connectionInfo);
        }

        public override void TraceEventHandler(object sender, TraceEvent eventData)
        {
            lock (SyncRoot)
            {
                if (Writer == null)
                {
                    TraceHelper.LogWarning(LogLevel.All, StringFormatter.Format(s_cannotWriteActionParameter, typeof(XmlTraceWriter).FullName));
                    return;
                }

                // Operation events are checked first. They become action elements carrying the
                // kind, provider name, path and message, and nothing else is added for them.
                OperationTraceEvent action = eventData as OperationTraceEvent;
                if (action != null)
                {
                    Writer.WriteStartElement("action");
                    Writer.WriteAttributeString("operationType", action.OperationType.ToString());
                    Writer.WriteAttributeString("name", action.ProviderName);
                    Writer.WriteAttributeString("path", action.Path);
                    Writer.WriteAttributeString("message", action.Message);
                    Writer.WriteEndElement();

                    return;
                }
                ActionParameterMessage actionParam = eventData as ActionParameterMessage;
                if (actionParam != null)
                {
                    Writer.WriteStartElement("actionParameter");
                    Writer.WriteAttributeString("operationType", actionParam.OperationType.ToString());
                    Writer.WriteAttributeString("name", actionParam.Name);
                    Writer.WriteEndElement();

                    return;
                }

                Writer.WriteStartElement("trace");
                Writer.WriteAttributeString("eventLevel", eventData.Level.ToString());
                Writer.WriteAttributeString("message", eventData.Message);

                // Only public event types get a data attribute. A formatting failure is logged as
                // an error and the attribute left out, but the trace element is still closed.
                if (eventData.GetType().IsPublic)
                {
                    string data = string.Empty;
                    try
                    {
                        data = StreamHelper.FormatObject(eventData);
                    }
                    catch(Exception e)
                    {
                        TraceHelper.LogError(LogLevel.All, e.ToString());
                    }
                    if (!String.IsNullOrEmpty(data))
                    {
                        Writer.WriteAttributeString("data", data);
                    }
                }
                Writer.WriteEndElement();

                // Only retry telemetry events force a flush here.
                if (eventData is RetryTelemetryEvent)
                {
                    Writer.Flush();
                }
            }
        }

        public override void WriteContentRootTable(ObjectIndex crTable)
        {
            lock (SyncRoot)
            {
                if (Writer == null)
                {
                    TraceHelper.LogWarning(LogLevel.All, StringFormatter.Format(s_cannotWriteActionParameter, typeof(XmlTraceWriter).FullName));
                    return;
                }

                // Each entry becomes one contentRootEmpty element, with its Id in invariant form.
                foreach (ContentRootEmptyMessage emptyItem in crTable.Entries)
                {
                    Writer.WriteStartElement("contentRootEmpty");
                    Writer.WriteAttributeString("contentRootId", emptyItem.Id.ToString(CultureInfo.InvariantCulture));
                    Writer.WriteEndElement();
                }
            }

        }

        /// <summary>
        /// Writes exception to data stream.
        /// </summary>
        /// <param name="ex">Exception to write.</param>
        public override void WriteException(Exception ex)
        {
            // The exception is formatted before the lock is taken, so a formatting failure throws
            // out of this method before anything is written.
            string data = StreamHelper.FormatObject(ex);

            lock (SyncRoot)
            {
                if (Writer != null)
                {
                    Writer.WriteStartElement("exception");
                    Writer.WriteAttributeString("data", data);
                    Writer.WriteEndElement();
                }
                else
                {
                    // The writer is gone, so log the exception instead.
                    StringBuilder sb = new StringBuilder();
                    // The fallback warning joins the missing-writer text with the full exception
                    // text.
                    sb.Append(StringFormatter.Format(s_cannotWriteActionParameter, typeof(XmlTraceWriter).FullName));
                    sb.AppendLine();
                    sb.AppendLine(ex.ToString());
                    TraceHelper.LogWarning(LogLevel.All, sb.ToString());
                }
            }

        }

        public override void WritePayloadTable(IntLongMap table)
        {
            lock (SyncRoot)
            {
                if (Writer == null)
                {
                    TraceHelper.LogWarning(LogLevel.All, StringFormatter.Format(s_cannotWriteActionParameter, typeof(XmlTraceWriter).FullName));
                    return;
                }

                foreach (KeyValuePair<int, long> kvp in table.Entries)
                {
                    Writer.WriteStartElement("incomplete");
                    Writer.WriteAttributeString("objectId", kvp.Key.ToString(CultureInfo.InvariantCulture));
                    // A zero checksum is left out. Entry 7 with value 0 writes only objectId="7",
                    // while value 12345 adds checksum="12345".
                    if (kvp.Value != 0)
                        Writer.WriteAttributeString("checksum", kvp.Value.ToString(CultureInfo.InvariantCulture));
                    Writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Returns the current field. Every caller reads it only while holding SyncRoot.
        /// </summary>
        private XmlWriter Writer
        {
            get { return m_writer; }
        }
    }
}
