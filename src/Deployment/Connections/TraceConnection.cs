/*
 * Provides the trace side of a remote deployment connection: the base type for writers that stream
 * trace output back to a client, plus static helpers that route incoming connections and parse
 * results XML. Out of process, RegisterConnection creates an XmlTraceWriter, registers it and
 * queues it. OpenConnection then looks the writer up in the same registry by the request's
 * transfer id, or creates a new one when none is there. In process, both calls go to other writers
 * instead. Each instance owns a base stream, a buffer over it that is created on first use, and a
 * ConnectionInfo, and Dispose releases all three. ReadResults reads a results document and hands
 * each element to trace or content-root listeners.
 */
using Microsoft.Web.Deployment;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Deployment.Connections
{
	/// <summary>
	/// The virtual write hooks here do nothing and WriteKeepAliveEvent returns false, so a subclass
	/// that overrides none of them drops every event.
	/// </summary>
	internal abstract class TraceConnection : IDisposable
	{
		private string sessionId;
		private string clientId;
		private int protocolVersion;
		private bool reusedConnection;
		private tr.ConnectionInfo connection;
		private BufferedStream buffer;
		private Stream baseStream;
		/// <summary>
		/// Exposed through SyncRoot for subclasses to lock on; nothing in this class locks it.
		/// </summary>
		private object syncRoot = new object();
		private string machineName;
		/// <summary>
		/// Shared bytes written by WriteEmptyResults; ReadResults accepts them as a results root
		/// with no children.
		/// </summary>
		private static byte[] emptyResults = Encoding.UTF8.GetBytes("<results/>");

		/// <summary>
		/// One static queue for the whole process; every writer that RegisterConnection creates out
		/// of process is enqueued here.
		/// </summary>
		private static BatchQueues.BackgroundBatchQueue queue = new BatchQueues.BackgroundBatchQueue();

		public virtual void TraceEventHandler(object sender, Tracing3.TraceEvent e)
		{
		}
		public virtual void WritePayloadTable(OffsetTables.IntLongMap payload)
		{
		}
		public virtual void WriteContentRootTable(SerializedIndex.ObjectIndex contentRootTable)
		{
		}
		public virtual void WriteException(Exception exception)
		{
		}
		public string SessionId
		{
			get
			{
				return this.sessionId;
			}
			set
			{
				this.sessionId = value;
			}
		}
		public string ClientId
		{
			get
			{
				return this.clientId;
			}
			set
			{
				this.clientId = value;
			}
		}
		public int ProtocolVersion
		{
			get
			{
				return this.protocolVersion;
			}
			set
			{
				this.protocolVersion = value;
			}
		}
		public static void RegisterConnection(tr.ConnectionInfo connection)
		{
			if (!a.ConnectionLimits.IsInProcess)
			{
				XmlTracing.XmlTraceWriter traceWriter = XmlTracing.XmlTraceWriter.CreateWriter(connection);
				rl.ConnectionRegistry.Register(traceWriter);
				TraceConnection.queue.Enqueue(traceWriter);
				return;
			}
			App.Results.ResultsXmlWriter.WriteConnection(connection);
		}
		/// <summary>
		/// If a writer is already registered, it is returned and marked as reused. Otherwise the
		/// sync connection arrived before its trace connection, which is logged for HTTP requests,
		/// and a new writer is built from the transfer id.
		/// </summary>
		public static TraceConnection OpenConnection(tr.ConnectionInfo connection)
		{
			if (!a.ConnectionLimits.IsInProcess)
			{
				XmlTracing.XmlTraceWriter traceWriter;
				if (rl.ConnectionRegistry.TryGet(connection.Request.TransferId, out traceWriter))
				{
					traceWriter.ReusedConnection = true;
					return traceWriter;
				}
				string clientAddress = null;
				string siteName = null;
				// Only HTTP context requests carry a site name and client address; for any other
				// request both stay null, and so do the new writer's SessionId and ClientId.
				if (connection.Request is HttpContextAdapters.HttpContextRequest)
				{
					HttpContextAdapters.HttpContextRequest request = connection.Request as HttpContextAdapters.HttpContextRequest;
					siteName = request.SiteName;
					clientAddress = request.ClientAddress;
					App.TraceHelpers.TraceHelper.LogErrorWithContext(clientAddress, siteName, "SYNC_CONNECTION_DETECTED_BEFORE_TRACE_CONNECTION", vz.LogLevel.Connection, "Either the trace and sync connections got load balanced to different machines, or they arrived at the same machine but far apart");
				}
				return TraceConnection.CreateTraceWriter(connection.Request.TransferId, clientAddress, siteName);
			}
			return yq.ConnectionFactory.Create(connection);
		}
		public virtual bool WriteKeepAliveEvent()
		{
			return false;
		}
		public static void WriteEmptyResults(Stream stream)
		{
			stream.Write(TraceConnection.emptyResults, 0, TraceConnection.emptyResults.Length);
		}
		/// <summary>
		/// The stream argument is ignored; this only calls Dispose().
		/// </summary>
		public virtual void Dispose(Stream stream)
		{
			this.Dispose();
		}
		/// <summary>
		/// Each field is copied to a local and nulled before it is disposed, so a second Dispose
		/// finds nothing left to release. The buffer goes first, so its pending bytes are flushed
		/// before the base stream closes.
		/// </summary>
		public virtual void Dispose()
		{
			try
			{
				BufferedStream bufferedStream = this.buffer;
				this.buffer = null;
				if (bufferedStream != null)
				{
					bufferedStream.Dispose();
				}
				Stream stream = this.baseStream;
				this.baseStream = null;
				if (stream != null)
				{
					stream.Dispose();
				}
			}
			finally
			{
				// Runs in finally, so the connection is released even if disposing a stream
				// throws.
				tr.ConnectionInfo info = this.connection;
				this.connection = null;
				if (info != null)
				{
					info.Release();
				}
				GC.SuppressFinalize(this);
			}
		}
		/// <summary>
		/// Walks every element at any depth below the root. Each known name becomes a trace event,
		/// a content-root change or a thrown exception, and any other name throws
		/// AgentUnexpectedElement.
		/// </summary>
		public static void ReadResults(Stream stream, Deployment.Session.DeploymentContext traceListeners, SyncEngine.SyncContext contentRootListeners)
		{
			using (BufferedStream bufferedStream = new BufferedStream(stream, Packages2.PackageEntry.FormatVersionMin * 4))
			{
				using (XmlReader xmlReader = XmlReader.Create(bufferedStream, XmlUtilities.XmlHelper.CreateSafeReaderSettings()))
				{
					try
					{
						// MoveToContent leaves the reader on the root, so the following Read calls
						// start from its children and the root is never seen again.
						if (xmlReader.MoveToContent() == XmlNodeType.Element && xmlReader.Name != "results")
						{
							throw new DeploymentException(Deployment.Resources.StringResources.AgentUnexpectedElement, new object[]
							{
								xmlReader.Name
							});
						}
						while (xmlReader.Read())
						{
							if (xmlReader.NodeType != XmlNodeType.Element)
							{
								continue;
							}
							if (xmlReader.Name == "action")
							{
								string attribute = xmlReader.GetAttribute("operationType");
								string attribute2 = xmlReader.GetAttribute("name");
								string attribute3 = xmlReader.GetAttribute("path");
								string attribute4 = xmlReader.GetAttribute("message");
								// Enum.Parse throws ArgumentException or ArgumentNullException on
								// a bad or missing operationType, and those are not wrapped by the
								// XmlException handler.
								Sequences.SequenceKind operationType = (Sequences.SequenceKind)Enum.Parse(typeof(Sequences.SequenceKind), attribute);
								traceListeners.Trace(new global::Tracing2.OperationTraceEvent(operationType, attribute4, attribute2, attribute3));
							}
							else
							{
								if (xmlReader.Name == "actionParameter")
								{
									string attribute5 = xmlReader.GetAttribute("operationType");
									string attribute6 = xmlReader.GetAttribute("name");
									Sequences.SequenceKind operationType = (Sequences.SequenceKind)Enum.Parse(typeof(Sequences.SequenceKind), attribute5);
									traceListeners.Trace(new abj.ActionParameterMessage(operationType, attribute6));
								}
								else
								{
									if (xmlReader.Name == "incomplete")
									{
										// objectId is required, but checksum is optional:
										// checksum="42" gives 42, and a missing or empty checksum
										// gives 0.
										int objectId = int.Parse(xmlReader.GetAttribute("objectId"), CultureInfo.InvariantCulture);
										long checksum = 0L;
										string attribute7 = xmlReader.GetAttribute("checksum");
										if (!string.IsNullOrEmpty(attribute7))
										{
											checksum = long.Parse(attribute7, CultureInfo.InvariantCulture);
										}
										contentRootListeners.ApplyChange(new Providers3.ProviderLocation(objectId, checksum));
									}
									else
									{
										if (xmlReader.Name == "contentRootEmpty")
										{
											int contentRootId = int.Parse(xmlReader.GetAttribute("contentRootId"), CultureInfo.InvariantCulture);
											contentRootListeners.ReportChange(new ze.ContentRootEmptyMessage(contentRootId));
										}
										else
										{
											if (xmlReader.Name == "trace")
											{
												string s = xmlReader.GetAttribute("eventLevel");
												TraceLevel eventLevel = (TraceLevel)Enum.Parse(typeof(TraceLevel), s);
												string message = xmlReader.GetAttribute("message");
												string text = xmlReader.GetAttribute("data");
												// When data is present and deserializes, that object
												// is forwarded and the plain message is skipped. If
												// deserializing fails, a warning is logged and the
												// code falls through to a TraceMessage built from
												// eventLevel and message.
												if (!string.IsNullOrEmpty(text))
												{
													object o = null;
													try
													{
														o = Streams.StreamHelper.ReadValue(text);
														traceListeners.Trace(o as Tracing3.TraceEvent);
														continue;
													}
													catch (Exception value)
													{
														App.TraceHelpers.TraceHelper.LogWarning(vz.LogLevel.CompatibilityAssumption, value.ToString());
													}
												}
												App.TraceMessages.TraceMessage graphNode = new App.TraceMessages.TraceMessage(eventLevel, message);
												traceListeners.Trace(graphNode);
											}
											else
											{
												if (xmlReader.Name == "exception")
												{
													// A DeploymentErrorException from the remote side is
													// rethrown as it is; any other exception is wrapped,
													// stamped with the local time.
													Exception ex = (Exception)Streams.StreamHelper.ReadValue(xmlReader.GetAttribute("data"));
													if (ex is Deployment2.DeploymentErrorException)
													{
														throw ex;
													}
													throw new DeploymentException(ex, Deployment.Resources.StringResources.RemoteDeploymentException, new object[]
													{
														DateTime.Now
													});
												}
												else
												{
													throw new DeploymentException(Deployment.Resources.StringResources.AgentUnexpectedElement, new object[]
													{
														xmlReader.Name
													});
												}
											}
										}
									}
								}
							}
						}
					}
					catch (XmlException ex2)
					{
						// Only XML parse errors are converted here; the DeploymentExceptions
						// thrown inside the try pass through unchanged.
						throw new Deployment2.DeploymentErrorException(Keys.KeyCode.ErrorRemote, ex2, Deployment.Resources.StringResources.AgentXMLException);
					}
				}
			}
		}
		public string MachineName
		{
			get
			{
				return this.machineName;
			}
		}
		public bool ReusedConnection
		{
			get
			{
				return this.reusedConnection;
			}
			set
			{
				this.reusedConnection = value;
			}
		}
		/// <summary>
		/// Takes ownership of the connection, which Dispose later releases. The machine name is the
		/// transfer id, and the response stream becomes the base stream.
		/// </summary>
		protected TraceConnection(tr.ConnectionInfo connection)
		{
			this.connection = connection;
			this.machineName = this.connection.Request.TransferId;
			this.baseStream = this.connection.Request.ResponseStream;
			HttpContextAdapters.HttpContextRequest request = connection.Request as HttpContextAdapters.HttpContextRequest;
			if (request != null)
			{
				this.SessionId = request.SiteName;
				this.ClientId = request.ClientAddress;
			}
		}
		/// <summary>
		/// No connection or base stream is set, so a subclass must assign BaseStream before using
		/// Buffer, because BufferedStream rejects a null stream.
		/// </summary>
		protected TraceConnection(string dataTransferId, string localAddress, string remoteAddress)
		{
			this.machineName = dataTransferId;
			this.SessionId = remoteAddress;
			this.ClientId = localAddress;
		}
		/// <summary>
		/// Built once over whatever baseStream holds on first access; setting BaseStream later does
		/// not change an existing buffer.
		/// </summary>
		protected BufferedStream Buffer
		{
			get
			{
				if (this.buffer == null)
				{
					this.buffer = new BufferedStream(this.baseStream, Packages2.PackageEntry.FormatVersionMax);
				}
				return this.buffer;
			}
		}
		protected object SyncRoot
		{
			get
			{
				return this.syncRoot;
			}
		}
		protected Stream BaseStream
		{
			get
			{
				return this.baseStream;
			}
			set
			{
				this.baseStream = value;
			}
		}
		/// <summary>
		/// The arguments land as the machine name, ClientId and SessionId, in that order.
		/// </summary>
		private static TraceConnection CreateTraceWriter(string dataTransferId, string localAddress, string remoteAddress)
		{
			return new XmlTracing.XmlTraceWriter(dataTransferId, localAddress, remoteAddress);
		}
	}
}
