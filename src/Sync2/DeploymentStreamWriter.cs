/*
 * Serializes a sync item tree into a binary archive stream as a run of records, each led by a
 * short tag. WriteItem writes a system-info record, a manifest record and then the object tree.
 * Dispatch(SyncItem, int) writes one header per item and returns a SyncNode; Dispatch(SyncNode)
 * walks that node's children, closes it with an end-object record and appends its content chunks.
 * Object numbers come from a per-writer counter, so children name their parent by number. Every
 * write to ArchiveWriter happens under _lock, which SendHeartbeat and Dispose also take, so a
 * heartbeat or close never lands inside another record.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using a;
using Access;
using an;
using App.IisVersions;
using App.TraceHelpers;
using AssemblyLoading2;
using Attributes;
using Batching;
using Deployment.Resources;
using Deployment2;
using dk;
using fq;
using fs;
using fy;
using Keys;
using ml;
using OffsetTables;
using Packages2;
using Reporting;
using SerializedIndex;
using Streams;
using SyncEngine;
using SyncReporting;
using um;
using Values;
using vz;
using zg;

namespace Sync2
{
    internal class DeploymentStreamWriter : IDisposable
    {
        private SyncContext _syncContext;
        private BufferedStream _archiveStream;
        private BinaryWriter _archiveWriter;
        /// <summary>
        /// Lengths already known per object number. When null, TryGetContentLength treats every
        /// object's content as needed and reports a length of 0.
        /// </summary>
        private IntLongMap _lengthMap;
        /// <summary>
        /// Read only for indexed items: a file number it does not contain marks that item's
        /// children as skipped.
        /// </summary>
        private ObjectIndex _objectIndex;
        /// <summary>
        /// Next object number to hand out. It starts at 0 and advances once per header, tag-11
        /// records included.
        /// </summary>
        private int _objectNumber;
        /// <summary>
        /// Separate counter, advanced only for indexed items and written as their extra id.
        /// </summary>
        private int _fileNumber;
        /// <summary>
        /// Chooses the system-info source in WriteItem: the static SystemInfoXml when true, the
        /// item's GetSystemInfo call when false.
        /// </summary>
        private bool _useSystemInfo;
        private DateTime _archiveCreateTimeStamp;
        private bool _exposeErrorDetails;
        private CancellationMonitor _cancellationMonitor;
        private bool _isSuppressed;
        /// <summary>
        /// Item names whose object resolver type has already been written; see
        /// MatchObjectProviders.
        /// </summary>
        private Dictionary<string, bool> _visitedProviders = new Dictionary<string, bool>();
        /// <summary>
        /// When true, read failures on content are recorded in the archive as a tag-7 record and
        /// rethrown wrapped in RemoteContentException; when false they propagate unchanged.
        /// </summary>
        private bool _retriable = true;
        private readonly object _lock = new object();
        /// <summary>
        /// Shared by all instances; each new writer is enqueued on it from the constructor.
        /// </summary>
        private static EventBatcher s_eventBatcher = new EventBatcher();

        public DeploymentStreamWriter(
            Stream archiveStream,
            IntLongMap lengthMap,
            ObjectIndex objectIndex,
            SyncContext syncContext,
            bool useSystemInfo,
            DateTime archiveCreateTimeStamp,
            bool exposeErrorDetails,
            bool retriable,
            CancellationMonitor cancellationMonitor)
        {
            _syncContext = syncContext;
            // The buffer size of the BufferedStream is taken from PackageEntry.FormatVersionMin.
            _archiveStream = new BufferedStream(archiveStream, PackageEntry.FormatVersionMin);
            _archiveWriter = new BinaryWriter(_archiveStream);
            _fileNumber = 0;
            _lengthMap = lengthMap;
            _objectIndex = objectIndex;
            _useSystemInfo = useSystemInfo;
            _archiveCreateTimeStamp = archiveCreateTimeStamp;
            _exposeErrorDetails = exposeErrorDetails;
            _retriable = retriable;
            _cancellationMonitor = cancellationMonitor;
            s_eventBatcher.Enqueue(this);
        }

        public void WriteItem(SyncItem item, bool includeErrorDetails)
        {
            if (_useSystemInfo)
            {
                DispatchSystemInfo();
            }
            else
            {
                DispatchSystemInfo(item, includeErrorDetails);
            }
            DispatchManifest(item);
            // The inner call writes the root header with parent number -1 and returns its node;
            // the outer call then writes the whole subtree. The root item itself is not disposed
            // here.
            Dispatch(Dispatch(item, -1));
        }

        /// <summary>
        /// Writes a tag-1 record and flushes it straight away. Returns false once the writer has
        /// been disposed, or when the write fails, in which case the failure is only logged as a
        /// warning.
        /// </summary>
        public bool SendHeartbeat()
        {
            lock (_lock)
            {
                if (_archiveWriter != null)
                {
                    try
                    {
                        ArchiveWriter.Write((short)1);
                        ArchiveWriter.Flush();
                        return true;
                    }
                    catch (Exception e)
                    {
                        TraceHelper.LogMessage(TraceLevel.Warning, LogLevel.Serialization, StringFormatter.Format(StringResources.SerializationException, new object[] { e }));
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// The writer is closed under the lock, so a concurrent SendHeartbeat either finishes first
        /// or sees null and returns false.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                if (_archiveWriter != null)
                {
                    _archiveWriter.Close();
                    _archiveWriter = null;
                }
            }

            if (_archiveStream != null)
            {
                _archiveStream.Dispose();
                _archiveStream = null;
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Checks both the monitor and the sync context; either may be null. Called before each
        /// header and before each stream open and each read.
        /// </summary>
        private void CheckCancellation()
        {
            if (_cancellationMonitor != null)
            {
                _cancellationMonitor.Check();
            }

            if (_syncContext != null)
            {
                _syncContext.ThrowIfCancelled();
            }
        }

        /// <summary>
        /// Only dirPath and filePath items are walked depth-first in lockstep; every other item
        /// type uses the parallel order.
        /// </summary>
        private void Dispatch(SyncNode node)
        {
            if (string.Equals(node.Item.Name, "dirPath", StringComparison.Ordinal) ||
                string.Equals(node.Item.Name, "filePath", StringComparison.Ordinal))
            {
                DispatchInLockstep(node);
            }
            else
            {
                DispatchInParallel(node);
            }
        }

        /// <summary>
        /// Each child's header is followed at once by its whole subtree before the next child
        /// starts. After the children come this node's end-object record and then its content.
        /// </summary>
        private void DispatchInLockstep(SyncNode node)
        {
            int newParentObjectNumber = node.Number;
            if ((node.Flags & ResourceFlags.ChildrenSkipped) == 0)
            {
                foreach (SyncItem child in node.Item.GetChildren())
                {
                    // Each child is disposed as soon as its subtree has been written.
                    using (child)
                    {
                        Dispatch(Dispatch(child, node.Number));
                    }
                }
            }
            DispatchEndObject(newParentObjectNumber);
            TryDispatchArchiveStreamFromObject(node.Item, newParentObjectNumber);
        }

        /// <summary>
        /// Writes the headers of all children first, then this node's end-object record and
        /// content, and only then each child's subtree in the order the headers were written. A
        /// reader therefore sees every child announced before any grandchild appears.
        /// </summary>
        private void DispatchInParallel(SyncNode node)
        {
            LinkedList<SyncNode> initiatedNodes = new LinkedList<SyncNode>();
            int newParentObjectNumber = node.Number;

            try
            {
                // dispatch all children
                if ((node.Flags & ResourceFlags.ChildrenSkipped) == 0)
                {
                    foreach (SyncItem child in node.Item.GetChildren())
                    {
                        // Only the header is written here; the child item stays open in the list
                        // until its own subtree is dispatched.
                        SyncNode childNode = Dispatch(child, newParentObjectNumber);
                        initiatedNodes.AddLast(childNode);
                    }
                }

                // dispatch EndObject and the trailing byte stream
                DispatchEndObject(newParentObjectNumber);
                TryDispatchArchiveStreamFromObject(node.Item, newParentObjectNumber);

                // dispatch each child object returned from dispatching its header
                while (initiatedNodes.First != null)
                {
                    SyncNode currentNode = initiatedNodes.First.Value;
                    using (currentNode.Item)
                    {
                        Dispatch(currentNode);
                    }
                    initiatedNodes.RemoveFirst();
                }
            }
            finally
            {
                // ensure to dispose remaining items
                while (initiatedNodes.First != null)
                {
                    // Reached when a child dispatch throws: items still in the list are disposed
                    // here so none stays open.
                    initiatedNodes.First.Value.Item.Dispose();
                    initiatedNodes.RemoveFirst();
                }
            }
        }

        /// <summary>
        /// Decides whether content must be sent and with what length. When suppressed, it always
        /// sends the provider's size. With a map entry of 100 and a provider size of 100 it returns
        /// false, so nothing is sent; with a size of 120 it returns true and 120. A map entry of 0,
        /// or no map at all, gives true with length 0. A map that lacks the object number gives
        /// false.
        /// </summary>
        private bool TryGetContentLength(SyncItem item, int objectNumber, out long streamLength)
        {
            long knownStreamLength = 0;

            if (IsSuppressed)
            {
                streamLength = item.Provider.Size;
                return true;
            }
            else if (_lengthMap == null || _lengthMap.TryGet(objectNumber, out knownStreamLength))
            {
                if (knownStreamLength != 0)
                {
                    streamLength = item.Provider.Size;
                    return (streamLength != knownStreamLength);
                }

                streamLength = 0;
                return true;
            }
            else
            {
                streamLength = 0;
                return false;
            }
        }

        /// <summary>
        /// Content is written as a tag-5 record carrying the object number, then tag-6 chunks of
        /// length plus bytes. The last chunk has length 0 and marks the end. An object that does
        /// not exist (a destination not made yet) has no content to write.
        /// </summary>
        private void TryDispatchArchiveStreamFromObject(SyncItem item, int objectNumber)
        {
            // Items without provider content, without a stream, or not existing write nothing at
            // all.
            if (!item.Provider.HasContent || !item.HasStream || !item.Exists)
            {
                return;
            }

            long streamLength = 0;
            // When the length check returns false, not even the tag-5 record is written.
            if (TryGetContentLength(item, objectNumber, out streamLength))
            {
                lock (_lock)
                {
                    // The lock covers each record on its own, so a heartbeat can fall between the
                    // tag-5 record and the chunks, but never inside either.
                    ArchiveWriter.Write((short)5);
                    ArchiveWriter.Write(objectNumber);
                }

                Stream stream = null;
                try
                {
                    CheckCancellation();
                    stream = item.GetStream();
                }
                catch (Exception e)
                {
                    // The tag-7 record is written before the throw, so a reader finds the failure
                    // in place of further chunks.
                    if (_retriable)
                    {
                        // Wrapping all client exceptions as remote content exception
                        LogMajorExceptionWriteTry(e);
                        throw new RemoteContentException(e);
                    }
                    else
                    {
                        throw;
                    }
                }

                using (stream)
                {
                    // The context's shared copy buffer sets the chunk size; each read fills at
                    // most buffer.Length bytes.
                    byte[] buffer = item.Context.CopyBuffer;
                    int bytesRead = 0;
                    do
                    {
                        try
                        {
                            CheckCancellation();
                            bytesRead = stream.Read(buffer, 0, buffer.Length);

                            // The cap applies only to deflate streams and only when
                            // MaxUncompressedSize is positive. BytesCopied is the context
                            // summary's running total, so it grows across all items of that
                            // context.
                            if (ConnectionLimits.MaxUncompressedSize > 0 && stream is DeflateStream)
                            {
                                SyncResults summary = item.Context.Summary;
                                summary.BytesCopied += bytesRead;
                                // With a limit of 1000, a prior total of 900 and a read of 200,
                                // the total becomes 1100 and the deployment fails with
                                // ZipPackageTooLargeForDeflation.
                                if (item.Context.Summary.BytesCopied > ConnectionLimits.MaxUncompressedSize)
                                {
                                    string message = StringFormatter.Format(StringResources.ZipPackageTooLargeForDeflation, new object[] { item.Path });
                                    throw new DeployException(KeyCode.ZipPackageTooLargeForDeflation, message, message);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            if (_retriable)
                            {
                                // Wrapping all client exceptions as remote content exception
                                LogMajorExceptionWriteTry(e);
                                throw new RemoteContentException(e);
                            }
                            else
                            {
                                throw;
                            }
                        }

                        lock (_lock)
                        {
                            // A read of 0 bytes still writes a chunk (tag, length 0, no bytes),
                            // and the loop then stops.
                            ArchiveWriter.Write((short)6);
                            ArchiveWriter.Write(bytesRead);
                            ArchiveWriter.Write(buffer, 0, bytesRead);
                        }
                    } while (bytesRead != 0);
                }
            }
        }

        /// <summary>
        /// Writes a tag-7 record: the archive creation time as a UTC DateTime.ToBinary value,
        /// followed by the error formatted through ToDeploymentException.
        /// </summary>
        private void LogMajorExceptionWriteTry(Exception exception)
        {
            string error = StreamHelper.FormatObject(ToDeploymentException(_exposeErrorDetails, exception));

            lock (_lock)
            {
                ArchiveWriter.Write((short)7);
                ArchiveWriter.Write(_archiveCreateTimeStamp.ToUniversalTime().ToBinary());
                WriteString(error);
            }
        }

        /// <summary>
        /// When details are exposed and IIS is not in secondary mode, it builds a new exception
        /// from the client messages and DeployException details along the inner-exception chain and
        /// logs the original as a warning. Otherwise it returns the input unchanged. For example,
        /// an outer DeploymentClientServerException with ClientMessage A, an inner DeployException
        /// with Detail B and code K, and an innermost IOException give the message "A" and "B" on
        /// separate lines, code K, and a new IOException as inner exception.
        /// </summary>
        public static Exception ToDeploymentException(bool exposeErrorDetails, Exception exception)
        {
            Exception failure;
            if (!IisVersionChecks.IsSecondaryMode() && exposeErrorDetails)
            {
                StringBuilder innerMessages = new StringBuilder();
                Exception current = exception;
                bool containsIOExceptionAtLowLevel = false;
                KeyCode errorCode = 0;
                while (current != null)
                {
                    string innerMessage = string.Empty;
                    if (current is Microsoft.Web.Deployment.DeploymentClientServerException)
                    {
                        innerMessage = ((Microsoft.Web.Deployment.DeploymentClientServerException)current).ClientMessage;
                    }
                    else if (current is DeployException)
                    {
                        DeployException de = current as DeployException;
                        innerMessage = de.Detail;
                        // A deeper DeployException overwrites the code, so the innermost one with
                        // a code wins.
                        errorCode = de.ErrorCode;
                    }
                    if (!String.IsNullOrEmpty(innerMessage))
                    {
                        innerMessages.AppendLine(innerMessage);
                    }

                    // Only the innermost exception is tested, so an IOException in the middle of
                    // the chain does not count.
                    if (current.InnerException == null && current is IOException)
                    {
                        containsIOExceptionAtLowLevel = true;
                    }

                    current = current.InnerException;
                }

                // With no collected messages, the generic ServerSideError text is used.
                string message = innerMessages.Length > 0 ? innerMessages.ToString() : StringResources.ServerSideError;

                if (errorCode != 0)
                {
                    // A nonzero code selects DeploymentErrorException; the inner exception is a
                    // fresh IOException or null, never the original chain.
                    failure = new DeploymentErrorException(errorCode, containsIOExceptionAtLowLevel ? new IOException() : null, message);
                }
                else
                {
                    failure = new Microsoft.Web.Deployment.DeploymentException(message, containsIOExceptionAtLowLevel ? new IOException() : null);
                }

                TraceHelper.LogWarning(LogLevel.Agent, StringFormatter.Format(StringResources.AgentUnhandledErrorTraceMessage, new object[] { string.Empty, DateTime.UtcNow, exception }));
            }
            else
            {
                failure = exception;
            }
            return failure;
        }

        /// <summary>
        /// Tag-3 record naming the node being closed; it follows that node's children and precedes
        /// its content.
        /// </summary>
        private void DispatchEndObject(int parentObjectNumber)
        {
            lock (_lock)
            {
                ArchiveWriter.Write((short)3);
                ArchiveWriter.Write(parentObjectNumber);
            }
        }

        /// <summary>
        /// Holds the lock for the whole header, so a header is always written as one piece.
        /// </summary>
        private SyncNode Dispatch(SyncItem item, int parentObjectNumber)
        {
            CheckCancellation();

            lock (_lock)
            {
                return WriteObjectHeader(item, parentObjectNumber);
            }
        }

        private SyncNode WriteObjectHeader(SyncItem item, int parentObjectNumber)
        {
            ResourceFlags flags = 0;
            // The number is taken before Exists is read, so an item whose Exists throws still uses
            // up a number.
            int objectNumber = _objectNumber++;
            int fileNumber = -1;
            bool isValid;
            Exception readException;
            try
            {
                isValid = item.Exists;
                readException = null;
            }
            catch (Exception e)
            {
                isValid = false;
                readException = e;
            }

            // A tag-11 record carries only the formatted error, with no object number or parent
            // number.
            if (readException != null)
            {
                ArchiveWriter.Write((short)11);
                Exception failure = ToDeploymentException(_exposeErrorDetails, readException);
                WriteString(StreamHelper.FormatObject(failure));
            }
            else if (isValid && item.Name == "dirPath" && item.LinkName == null && item.ProviderInfo == null)
            {
                // Plain directories, with no link name and no provider settings, use the compact
                // tag-8 record of four fixed property values; it carries no flags.
                ArchiveWriter.Write((short)8);
                ArchiveWriter.Write(objectNumber);
                ArchiveWriter.Write(parentObjectNumber);

                WritePropertyHint(item.Attributes["path"].Value);
                WritePropertyHint(item.Attributes["securityDescriptor"].Value);
                WritePropertyHint(item.Attributes["parentSecurityDescriptors"].Value);
                WritePropertyHint(item.Attributes["attributes"].Value);
            }
            else if (isValid && item.Name == "filePath" && item.LinkName == null && item.ProviderInfo == null)
            {
                // Plain files use the compact tag-9 record: five fixed property values, then the
                // content length and a one-character marker.
                ArchiveWriter.Write((short)9);
                ArchiveWriter.Write(objectNumber);
                ArchiveWriter.Write(parentObjectNumber);

                WritePropertyHint(item.Attributes["path"].Value);
                WritePropertyHint(item.Attributes["size"].Value);
                WritePropertyHint(item.Attributes["attributes"].Value);
                WritePropertyHint(item.Attributes["lastWriteTime"].Value);
                WritePropertyHint(item.Attributes["securityDescriptor"].Value);

                long contentLength = 0;
                if (item.Provider.HasContent && !TryGetStreamLength(item, objectNumber, out contentLength))
                {
                    ArchiveWriter.Write(contentLength);
                    ArchiveWriter.Write('\u0001');
                }
                else
                {
                    ArchiveWriter.Write(contentLength);
                    ArchiveWriter.Write('\0');
                }
            }
            else
            {
                // General tag-2 record: object and parent numbers, then a flag word that tells
                // which optional fields follow.
                long contentLength = 0;
                ArchiveWriter.Write((short)2);
                ArchiveWriter.Write(objectNumber);
                ArchiveWriter.Write(parentObjectNumber);

                if (item.Provider.HasContent)
                {
                    flags |= ResourceFlags.Read;

                    // StreamConsumed is set when TryGetStreamLength reports no content to send.
                    if (!TryGetStreamLength(item, objectNumber, out contentLength))
                    {
                        flags |= ResourceFlags.StreamConsumed;
                    }
                }

                if (item.IsIndexed)
                {
                    flags |= ResourceFlags.HasExtraId;
                    fileNumber = _fileNumber++;
                    // An indexed item's children are skipped when it asks to skip them or when the
                    // object index does not hold its file number. DispatchInLockstep and
                    // DispatchInParallel then write only the end-object record for it.
                    if (item.SkipChildren || !_objectIndex.ContainsId(fileNumber))
                    {
                        flags |= ResourceFlags.ChildrenSkipped;
                    }
                }

                if ((item.Provider.EntryFlags & AccessFlags.ReadOnly) == AccessFlags.ReadOnly)
                {
                    flags |= ResourceFlags.ReadOnly;
                }

                if ((item.Provider.EntryFlags & AccessFlags.Hidden) == AccessFlags.Hidden)
                {
                    flags |= ResourceFlags.Hidden;
                }

                if (!isValid)
                {
                    flags |= ResourceFlags.HasException;
                }

                if (item.ProviderInfo != null)
                {
                    flags |= ResourceFlags.HasSettings;
                }

                ObjectResolver objectResolver = item.Provider.GetObjectResolver();
                // The resolver's type is written only the first time an item name is seen with a
                // resolver, because MatchObjectProviders records each name on its first call.
                if (objectResolver != null && !MatchObjectProviders(item.Name))
                {
                    flags |= ResourceFlags.HasProviderType;
                }

                if (item.KeyAttribute == null)
                {
                    flags |= ResourceFlags.NoKeyAttribute;
                }
                else
                {
                    flags |= ResourceFlags.HasKeyAttribute;
                }

                if (item.LinkName != null)
                {
                    flags |= ResourceFlags.HasSecondaryName;
                }
                // The flags are complete at this point. The optional fields that follow appear in
                // a fixed order: link name, resolver type, error, settings, file number.
                ArchiveWriter.Write((ushort)flags);

                WriteString(item.Name);

                if ((flags & ResourceFlags.HasSecondaryName) == ResourceFlags.HasSecondaryName)
                {
                    WriteString(item.LinkName);
                }

                if ((flags & ResourceFlags.HasProviderType) == ResourceFlags.HasProviderType)
                {
                    WriteString(AssemblyLoader.GetAssemblyIdentity(objectResolver.GetType()));
                }

                Exception exception;
                if ((flags & ResourceFlags.HasException) == ResourceFlags.HasException)
                {
                    exception = ToDeploymentException(_exposeErrorDetails, item.Error);
                    WriteString(StreamHelper.FormatObject(exception));
                }

                if ((flags & ResourceFlags.HasSettings) == ResourceFlags.HasSettings)
                {
                    WriteString(StreamHelper.FormatObject(item.ProviderInfo.Native));
                }

                if ((flags & ResourceFlags.HasExtraId) == ResourceFlags.HasExtraId)
                {
                    ArchiveWriter.Write(fileNumber);
                }

                ArchiveWriter.Write(contentLength);

                // Each attribute is written as name, serialized value, type name and kind. The
                // empty string written after the loop ends the list.
                foreach (ConfigAttribute property in item.Attributes)
                {
                    WriteString(property.Name);
                    WritePropertyHint(property.Value);
                    WriteString(property.Value.TypeName);
                    ArchiveWriter.Write((uint)property.Kind);
                }
                WriteString(string.Empty);
            }

            // The returned node carries the flags so that the SyncNode walk can honor
            // ChildrenSkipped.
            return new SyncNode(objectNumber, flags, item);
        }

        /// <summary>
        /// For package entries, the content-length check runs first and can fail early. Any item
        /// without a stream then fails, and the final result is that of TryGetContentLength, which
        /// sets streamLength.
        /// </summary>
        private bool TryGetStreamLength(SyncItem item, int objectNumber, out long streamLength)
        {
            streamLength = 0;
            if (item.Provider is PackageEntry && !TryGetContentLength(item, objectNumber, out streamLength))
            {
                return false;
            }

            if (!item.HasStream)
            {
                return false;
            }

            if (!TryGetContentLength(item, objectNumber, out streamLength))
            {
                return false;
            }

            return true;
        }

        private void WriteString(string str)
        {
            StreamHelper.WriteString(ArchiveWriter, str);
        }

        // Write out the serialized bytes of the value
        private void WritePropertyHint(ValueBase value)
        {
            // Values go out as their serialized bytes through StreamHelper.WriteByteArray, not as
            // text.
            byte[] bytes = value.SerializedValue;
            StreamHelper.WriteByteArray(ArchiveWriter, bytes);
        }

        /// <summary>
        /// Calls the item's GetSystemInfo, renders the returned XML subtree to a string and writes
        /// it as a tag-4 record. The XML is built before the lock is taken, so the lock covers only
        /// the write.
        /// </summary>
        private void DispatchSystemInfo(SyncItem item, bool includeErrorDetails)
        {
            string systemInfoString;
            XPathNavigator systemInfoNavigator = (XPathNavigator)item.Invoke("GetSystemInfo", new object[] { includeErrorDetails });
            using (StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture))
            using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter))
            {
                systemInfoNavigator.WriteSubtree(xmlTextWriter);
                xmlTextWriter.Flush();

                systemInfoString = stringWriter.ToString();
            }

            lock (_lock)
            {
                ArchiveWriter.Write((short)4);
                WriteString(systemInfoString);
            }
        }

        /// <summary>
        /// Same tag-4 record, taken from the static SystemInfoXml instead of from the item.
        /// </summary>
        private void DispatchSystemInfo()
        {
            string systemInfoString = SystemInfoProvider.SystemInfoXml;

            lock (_lock)
            {
                ArchiveWriter.Write((short)4);
                WriteString(systemInfoString);
            }
        }

        /// <summary>
        /// Renders the item's Parameters as XML and writes it as a tag-10 record.
        /// </summary>
        private void DispatchManifest(SyncItem item)
        {
            string manifestString;
            XPathNavigator manifestNavigator = item.Parameters.CreateNavigator();
            using (StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture))
            using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter))
            {
                manifestNavigator.WriteSubtree(xmlTextWriter);
                xmlTextWriter.Flush();

                manifestString = stringWriter.ToString();
            }

            lock (_lock)
            {
                ArchiveWriter.Write((short)10);
                WriteString(manifestString);
            }
        }

        /// <summary>
        /// Returns false and records the name on the first call for that name, and true on every
        /// later call. The set lives as long as the writer.
        /// </summary>
        private bool MatchObjectProviders(string providerName)
        {
            bool visited;
            if (_visitedProviders.TryGetValue(providerName, out visited))
            {
                return true;
            }
            else
            {
                _visitedProviders.Add(providerName, true);
                return false;
            }
        }

        private BinaryWriter ArchiveWriter
        {
            get
            {
                return _archiveWriter;
            }
        }

        /// <summary>
        /// When true, TryGetContentLength ignores the length map and always sends content at the
        /// provider's size.
        /// </summary>
        internal bool IsSuppressed
        {
            get
            {
                return _isSuppressed;
            }
            set
            {
                _isSuppressed = value;
            }
        }
    }
}
