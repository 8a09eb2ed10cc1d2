/*
 * Reads a package from a binary stream of typed entries, each introduced by a 16-bit kind. The
 * constructor requires a SystemInfo entry carrying manifest XML, followed by a Parameters entry
 * whose XML becomes the remote parameter list. After that, ReadObjectUntil and ProcessEntries
 * consume object entries, payloads and end-of-children markers. Open objects are tracked by id so
 * later children can be attached to them. Objects with content wait in a separate table until
 * their payload arrives. One entry kind can be pushed back, so one method can peek at an entry and
 * leave it for another.
 */
namespace PackageReaders
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.XPath;
    using Deployment.Resources;
    using Deployment.Session;
    using Packages2;
    using zt;

    internal class PackageStreamReader : IDisposable
    {
        /// <summary>
        /// Dispose closes this reader and sets it to null, and the other members use it without
        /// checking.
        /// </summary>
        private BinaryReader _reader;
        private XPathNavigator _manifest;
        /// <summary>
        /// None means that nothing is pushed back. At most one kind can be held at a time.
        /// </summary>
        private EntryKind _pushedBackEntryType;
        private DeploymentContext _context;
        private qk.AccessControlList _remoteParameters;
        /// <summary>
        /// Resolvers keyed by exact, case-sensitive provider name. The first registration for a
        /// name wins.
        /// </summary>
        private Dictionary<string, dk.ObjectResolver> _providers = new Dictionary<string, dk.ObjectResolver>(StringComparer.Ordinal);
        /// <summary>
        /// Read-only entries with content, keyed by SourceId, waiting for their payload. Each is
        /// removed when its payload is met.
        /// </summary>
        private Dictionary<int, PackageEntry> _pendingPayloadOwners = new Dictionary<int, PackageEntry>();
        /// <summary>
        /// Entries whose children may still follow, keyed by SourceId. A new entry finds its parent
        /// here using its own SourceVersion.
        /// </summary>
        private Dictionary<int, PackageEntry> _openEntries = new Dictionary<int, PackageEntry>();

        /// <summary>
        /// Padding kinds are skipped, and each read consumes two bytes. BinaryReader throws
        /// EndOfStreamException if the stream ends first.
        /// </summary>
        public static EntryKind ReadEntryType(BinaryReader reader)
        {
            EntryKind entryType;
            do
            {
                entryType = (EntryKind)reader.ReadInt16();
            } while (entryType == EntryKind.Padding);
            return entryType;
        }

        public PackageStreamReader(Stream stream, DeploymentContext context)
        {
            _reader = new BinaryReader(new BufferedStream(stream, PackageEntry.FormatVersionMin));
            _context = context;

            // The stream must start with SystemInfo followed by Parameters. Any other order throws
            // before further reading.
            if (NextEntryType() != EntryKind.SystemInfo)
            {
                throw et.DeploymentErrors.Create("Stream", "StreamMustBeginWithSystemInfo");
            }

            string manifestXml;
            // A string longer than the configured maximum read size fails here and is reported as
            // a DeployException.
            if (!Streams.StreamHelper.TryReadString(_reader, out manifestXml, a.ConnectionLimits.SerializationBufferMaxReadSize))
            {
                throw new zg.DeployException(Keys.KeyCode.DeserializeLargeString, StringResources.DeserializeLargeStringError, StringResources.DeserializeLargeStringError);
            }

            using (StringReader manifestReader = new StringReader(manifestXml))
            using (XmlReader xmlReader = XmlReader.Create(manifestReader, XmlUtilities.XmlHelper.CreateSafeReaderSettings()))
            {
                XPathDocument manifestDocument = new XPathDocument(xmlReader);
                // Only the navigator is kept. ManifestNavigator hands out clones so callers cannot
                // move each other's position.
                _manifest = manifestDocument.CreateNavigator();
            }

            if (NextEntryType() != EntryKind.Parameters)
            {
                throw et.DeploymentErrors.Create("Stream", "StreamExpectingParameters");
            }

            string parametersXml;
            if (!Streams.StreamHelper.TryReadString(_reader, out parametersXml, a.ConnectionLimits.SerializationBufferMaxReadSize))
            {
                throw new zg.DeployException(Keys.KeyCode.DeserializeLargeString, StringResources.DeserializeLargeStringError, StringResources.DeserializeLargeStringError);
            }

            using (StringReader parametersReader = new StringReader(parametersXml))
            using (XmlReader xmlReader = XmlReader.Create(parametersReader, XmlUtilities.XmlHelper.CreateSafeReaderSettings()))
            {
                XPathDocument parametersDocument = new XPathDocument(xmlReader);
                _remoteParameters = new qk.AccessControlList();
                // The parsed parameters are added under the "Remote" tag.
                _remoteParameters.AddParameters(parametersDocument.CreateNavigator(), "Remote");
            }
        }

        public void Dispose()
        {
            // The null check makes repeated Dispose calls harmless.
            if (_reader != null)
            {
                _reader.Close();
                _reader = null;
            }
            GC.SuppressFinalize(this);
        }

        public int ReadBytes(byte[] buffer, int offset, int count)
        {
            // Like any Stream read, this can return fewer bytes than requested, and it returns 0
            // at the end.
            return _reader.Read(buffer, offset, count);
        }

        public void RegisterProvider(string name, string typeName)
        {
            // A name that is already registered is ignored along with its typeName. New resolvers
            // are created with no constructor arguments.
            if (!_providers.ContainsKey(name))
            {
                dk.ObjectResolver resolver = ob.InstanceFactory.CreateFromTypeName<dk.ObjectResolver>(typeName, new object[0]);
                _providers.Add(name, resolver);
            }
        }

        public dk.ObjectResolver GetProvider(string name)
        {
            dk.ObjectResolver resolver = null;
            // An unknown name yields null instead of throwing.
            _providers.TryGetValue(name, out resolver);
            return resolver;
        }

        public XPathNavigator ManifestNavigator
        {
            get { return _manifest.Clone(); }
        }

        public qk.AccessControlList RemoteParameters
        {
            get { return _remoteParameters; }
        }

        public BinaryReader Reader
        {
            get { return _reader; }
        }

        /// <summary>
        /// Every entry goes into the open table, and read-only entries with content also wait for a
        /// payload. A repeated SourceId makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public PackageEntry CreateObjectEntry()
        {
            PackageEntry entry = new PackageEntry(_context, this);
            if (entry.HasContent && entry.IsReadOnly)
            {
                _pendingPayloadOwners.Add(entry.SourceId, entry);
            }
            _openEntries.Add(entry.SourceId, entry);
            return entry;
        }

        private static bool IsObjectEntry(EntryKind entryType)
        {
            switch (entryType)
            {
                case EntryKind.SourceObject:
                case EntryKind.DirectoryObject:
                case EntryKind.FileObject:
                    return true;
            }
            // Error (an object that could not be read) is an object entry too, just checked outside the switch.
            return entryType == EntryKind.Error;
        }

        private void PushBackEntryType(EntryKind entryType)
        {
            // Pushing back twice without an intervening NextEntryType throws, so no entry kind is
            // lost.
            if (_pushedBackEntryType != EntryKind.None)
            {
                throw et.DeploymentErrors.Create(_pushedBackEntryType, "CannotPushBackNextEntryType");
            }
            _pushedBackEntryType = entryType;
        }

        public EntryKind NextEntryType()
        {
            EntryKind entryType;
            // A pushed-back kind is returned once and cleared, before anything new is read from
            // the stream.
            if (_pushedBackEntryType != EntryKind.None)
            {
                entryType = _pushedBackEntryType;
                _pushedBackEntryType = EntryKind.None;
            }
            else
            {
                entryType = ReadEntryType(_reader);
            }
            return entryType;
        }

        /// <summary>
        /// With ownerId -1 the method only consumes payloads, then pushes back the next object or
        /// end marker and returns. With a real id it keeps reading objects, end markers and other
        /// payloads until the payload for that id arrives.
        /// </summary>
        public void ProcessEntries(int ownerId, bool keepPayloads)
        {
            while (true)
            {
                EntryKind entryType = NextEntryType();
                if (entryType == EntryKind.Payload)
                {
                    ke.PayloadStream payload = new ke.PayloadStream(this);
                    PackageEntry owner = null;
                    // Every payload must belong to an entry that is still waiting. An unknown or
                    // already served owner throws.
                    _pendingPayloadOwners.TryGetValue(payload.OwnerId, out owner);
                    if (owner == null)
                    {
                        throw et.DeploymentErrors.Create(payload.OwnerId, "CannotFindPayloadEntryOwner");
                    }
                    _pendingPayloadOwners.Remove(payload.OwnerId);

                    // The owner's live payload stream is attached and the method returns, so the
                    // caller reads that content directly from the package.
                    if (ownerId == payload.OwnerId)
                    {
                        owner.SetContentStream(payload);
                        return;
                    }

                    // Other owners' payloads are either attached through a PayloadReadStream
                    // wrapper and then the original is disposed, or, without keepPayloads, drained
                    // in 64 KB blocks so the reader moves past them.
                    if (keepPayloads)
                    {
                        using (payload)
                        {
                            owner.SetContentStream(new PayloadStreams.PayloadReadStream(payload));
                        }
                        continue;
                    }

                    using (payload)
                    {
                        byte[] buffer = new byte[65536];
                        int bytesRead = 0;
                        do
                        {
                            bytesRead = payload.Read(buffer, 0, buffer.Length);
                        } while (bytesRead != 0);
                    }
                    continue;
                }

                if (IsObjectEntry(entryType))
                {
                    // The kind is pushed back so it is not lost. With -1 the caller sees it on its
                    // next NextEntryType; otherwise CreateObjectEntry follows.
                    PushBackEntryType(entryType);
                    if (ownerId == -1)
                    {
                        return;
                    }

                    PackageEntry child = CreateObjectEntry();
                    PackageEntry parent = null;
                    // Unlike ReadObjectUntil, no entry is returned here. Each new object is
                    // attached to its parent, and reading continues.
                    _openEntries.TryGetValue(child.SourceVersion, out parent);
                    if (parent == null)
                    {
                        throw et.DeploymentErrors.Create(child.SourceVersion, "CannotFindParentForObject");
                    }
                    parent.AddChild(child);
                }
                else
                {
                    // Only an end-of-children marker is accepted here. Any other kind throws
                    // UnexpectedEntryType.
                    if (entryType != EntryKind.EndObjectChildren)
                    {
                        throw new Microsoft.Web.Deployment.DeploymentException(StringResources.UnexpectedEntryType, new object[] { entryType });
                    }

                    if (ownerId == -1)
                    {
                        PushBackEntryType(entryType);
                        return;
                    }

                    // The marker carries the id of the object whose children are complete.
                    EndObjectChildren(_reader.ReadInt32());
                }
            }
        }

        /// <summary>
        /// Returns the next object whose parent is parentId, without attaching it to that parent.
        /// Objects with other parents are attached and skipped over. Returns null once parentId's
        /// end marker is read or no entries remain open. For example, with parentId 5, an object
        /// with SourceVersion 7 is added to entry 7 and reading continues, while the next object
        /// with SourceVersion 5 is returned.
        /// </summary>
        public PackageEntry ReadObjectUntil(int parentId, bool keepPayloads)
        {
            while (_openEntries.Count != 0)
            {
                EntryKind entryType = NextEntryType();
                if (IsObjectEntry(entryType))
                {
                    PushBackEntryType(entryType);
                    PackageEntry entry = CreateObjectEntry();
                    PackageEntry parent = null;
                    _openEntries.TryGetValue(entry.SourceVersion, out parent);
                    if (parent == null)
                    {
                        throw et.DeploymentErrors.Create(entry.SourceVersion, "CannotFindParentForObject");
                    }

                    // The parent must still be open even when the entry is returned, so an entry
                    // whose parent has ended throws first.
                    if (entry.SourceVersion == parentId)
                    {
                        return entry;
                    }

                    parent.AddChild(entry);
                }
                else if (entryType == EntryKind.EndObjectChildren)
                {
                    int endedId = _reader.ReadInt32();
                    EndObjectChildren(endedId);
                    if (parentId == endedId)
                    {
                        break;
                    }
                }
                else if (entryType == EntryKind.Payload)
                {
                    // Payloads are pushed back and handed to ProcessEntries with -1, which
                    // consumes them and pushes back whatever kind follows.
                    PushBackEntryType(entryType);
                    ProcessEntries(-1, keepPayloads);
                }
                else
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(StringResources.UnexpectedEntryType, new object[] { entryType });
                }
            }
            return null;
        }

        /// <summary>
        /// Closes an open entry when its end marker is read. It is marked skipped and removed, so
        /// later objects naming it as parent fail with CannotFindParentForObject.
        /// </summary>
        private void EndObjectChildren(int id)
        {
            PackageEntry entry = null;
            _openEntries.TryGetValue(id, out entry);
            if (entry == null)
            {
                throw et.DeploymentErrors.Create(id, "CannotProcessEndObjectChildrenEntry");
            }
            entry.MarkAsSkipped();
            _openEntries.Remove(id);
        }
    }
}
