/*
 * Reads one entry of a package stream and exposes it as a deployable object. The constructor asks
 * the shared stream reader for the next entry kind and consumes that entry's header. An error
 * entry rethrows the remote exception it carries. A source object reads id, version, flags, names,
 * optional settings and an attribute list. A directory or file entry builds a path key and fixed
 * attributes. Content and children are fetched later, when GetStream and GetChildProviders call
 * back into the same reader. The flags field tracks whether the content is still available, and
 * Dispose releases the stream and every child and owned entry.
 */
namespace Packages2
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml.XPath;

	using Attributes;
	using Streams;

	class PackageEntry : SettingsBase.SettingsBaseType
	{
		private PackageReaders.PackageStreamReader packageSource;
		/// <summary>
		/// Children read so far. Dispose sets this to null, after which AddChild disposes any child
		/// passed in instead of keeping it.
		/// </summary>
		private LinkedList<PackageEntry> children;
		private nb.AttributeData keyAttribute;
		private string secondaryName;
		private Exception storedException;
		private ResourceFlags flags;
		private Stream contentStream;
		private bool skipped;
		private LinkedList<PackageEntry> ownedEntries;
		private long contentLength;
		private string objectName = String.Empty;
		/// <summary>
		/// These stay -1 for entry kinds that never read them. extraId is read only with
		/// HasExtraId, and a sourceVersion of -1 makes GetChildProviders name children by position.
		/// </summary>
		private int sourceId = -1;
		private int sourceVersion = -1;
		private int extraId = -1;
		/// <summary>
		/// Set by the parent in GetChildProviders. basePath is the prefix this entry's own
		/// children's paths are built on.
		/// </summary>
		private string path;
		private string basePath;
		private List<nb.AttributeData> attributes = new List<nb.AttributeData>();
		public PackageEntry(Deployment.Session.DeploymentContext dbOptions, PackageReaders.PackageStreamReader source)
			: base(dbOptions)
		{
			children = new LinkedList<PackageEntry>();
			ownedEntries = new LinkedList<PackageEntry>();
			this.packageSource = source;
			BinaryReader reader = packageSource.Reader;
			// Each entry kind has its own header layout, read field by field in a fixed order.
			// Reading one field out of order would misalign every later read from the shared
			// reader.
			zt.EntryKind entryKind = packageSource.NextEntryType();

			switch (entryKind)
			{
				case zt.EntryKind.Error:
					{
						// An error entry carries a serialized exception, and the constructor never
						// returns for it. A DeploymentException is rethrown as is; anything else
						// is wrapped as a remote deployment error.
						string message = ReadString(reader, a.ConnectionLimits.SerializationBufferMaxReadSize);
						bool result = false;
						Exception ex = (Exception)StreamHelper.TryReadValue(message, out result, a.ConnectionLimits.MaxDeflatedObjectSize);
						// A failed read of the serialized object is reported as a corrupted
						// archive.
						if (!result)
						{
							throw new zg.DeployException(Keys.KeyCode.ArchiveCorrupted, Deployment.Resources.StringResources.DeserializeLargeStringError, Deployment.Resources.StringResources.DeserializeLargeStringError);
						}
						if (ex is Microsoft.Web.Deployment.DeploymentException)
						{
							throw ex;
						}
						throw new Microsoft.Web.Deployment.DeploymentException(ex, Deployment.Resources.StringResources.RemoteDeploymentException, DateTime.Now);
					}
				case zt.EntryKind.SourceObject:
					{
						sourceId = reader.ReadInt32();
						sourceVersion = reader.ReadInt32();
						// The flags word decides which optional fields follow. The reads below
						// must keep this order: name, secondary name, provider type, exception,
						// settings, extra id, then content length and attributes.
						flags = (ResourceFlags)reader.ReadUInt16();
						if ((flags & ResourceFlags.NoKeyAttribute) == ResourceFlags.NoKeyAttribute)
						{
							keyAttribute = null;
						}
						objectName = ReadString(reader, a.ConnectionLimits.SerializationBufferMaxReadSize);
						if ((flags & ResourceFlags.HasSecondaryName) == ResourceFlags.HasSecondaryName)
						{
							secondaryName = ReadString(reader, a.ConnectionLimits.SerializationBufferMaxReadSize);
						}
						if ((flags & ResourceFlags.HasProviderType) == ResourceFlags.HasProviderType)
						{
							string providerType = ReadString(reader, a.ConnectionLimits.SerializationBufferMaxReadSize);
							// The provider type is recorded with the shared reader under this
							// object name.
							this.packageSource.RegisterProvider(objectName, providerType);
						}
						// A stored exception does not stop reading. GetAttributes throws it later,
						// after the attributes have been written.
						if ((flags & ResourceFlags.HasException) == ResourceFlags.HasException)
						{
							bool result = false;
							storedException = (Exception)StreamHelper.TryReadValue(ReadString(reader, a.ConnectionLimits.SerializationBufferMaxReadSize), out result, a.ConnectionLimits.MaxDeflatedObjectSize);
							if (!result)
							{
								throw new zg.DeployException(Keys.KeyCode.ArchiveCorrupted, Deployment.Resources.StringResources.DeserializeLargeStringError, Deployment.Resources.StringResources.DeserializeLargeStringError);
							}
						}
						if ((flags & ResourceFlags.HasSettings) == ResourceFlags.HasSettings)
						{
							bool result = false;
							Deployment.Settings.ProviderSettings settings = (Deployment.Settings.ProviderSettings)StreamHelper.TryReadValue(ReadString(reader, a.ConnectionLimits.SerializationBufferMaxReadSize), out result, a.ConnectionLimits.MaxDeflatedObjectSize);
							if (!result)
							{
								throw new zg.DeployException(Keys.KeyCode.ArchiveCorrupted, Deployment.Resources.StringResources.DeserializeLargeStringError, Deployment.Resources.StringResources.DeserializeLargeStringError);
							}
							SetInfo(new Providers4.ProviderInfo(settings));
						}
						if ((flags & ResourceFlags.HasExtraId) == ResourceFlags.HasExtraId)
						{
							extraId = reader.ReadInt32();
						}

						contentLength = reader.ReadInt64();
						// Read attributes until an attribute with an empty name is found
						while (true)
						{
							string attrName = ReadString(reader, a.ConnectionLimits.SerializationBufferMaxReadSize);
							if (String.IsNullOrEmpty(attrName))
							{
								break;
							}
							byte[] value = ReadSmallBlob(reader, a.ConnectionLimits.SerializationBufferMaxReadSize);
							string tn = ReadString(reader, a.ConnectionLimits.SerializationBufferMaxReadSize);
							pe.AttributeKind kind = (pe.AttributeKind)reader.ReadUInt32();
							nb.AttributeData kad = nb.AttributeData.FromSerialized(tn, attrName, value, kind);
							// With HasKeyAttribute, the first attribute read becomes the key and
							// the rest go to the list; without the flag every attribute is listed.
							// For example, names a, b, c with the flag give key a and list [b, c].
							if ((flags & ResourceFlags.HasKeyAttribute) == ResourceFlags.HasKeyAttribute && this.keyAttribute == null)
							{
								this.keyAttribute = kad;
							}
							else
							{
								this.attributes.Add(kad);
							}
						}
						break;
					}
				case zt.EntryKind.DirectoryObject:
					{
						sourceId = reader.ReadInt32();
						sourceVersion = reader.ReadInt32();
						// Directory entries have a fixed layout: id and version, then path,
						// security descriptor, parent security descriptors and attributes, each as
						// a blob. The key is always the path.
						keyAttribute = new nb.AttributeData("path", new vv.PathValue(ReadSmallBlob(reader, a.ConnectionLimits.SerializationBufferMaxReadSize)));
						objectName = "dirPath";
						attributes.Add(new nb.AttributeData("securityDescriptor", new StringBlobs.StringBlob(ReadSmallBlob(reader, a.ConnectionLimits.SerializationBufferMaxReadSize))));
						attributes.Add(new nb.AttributeData("parentSecurityDescriptors", new StringBlobs.StringBlob(ReadSmallBlob(reader, a.ConnectionLimits.SerializationBufferMaxReadSize)), pe.AttributeKind.ChildOwned));
						attributes.Add(new nb.AttributeData("attributes", new ps.AttributeValue(ReadSmallBlob(reader, a.ConnectionLimits.SerializationBufferMaxReadSize))));
						packageSource.RegisterProvider(objectName, dirPathProviderType);
						break;
					}
				case zt.EntryKind.FileObject:
					{
						sourceId = reader.ReadInt32();
						sourceVersion = reader.ReadInt32();
						keyAttribute = new nb.AttributeData("path", new vv.PathValue(ReadSmallBlob(reader, a.ConnectionLimits.SerializationBufferMaxReadSize)));
						objectName = "filePath";
						// File entries always carry content, so Read is always set for them. Their
						// layout adds size, attributes, last-write time and security descriptor
						// before the content length.
						flags |= ResourceFlags.Read;
						attributes.Add(new nb.AttributeData("size", new Int64Values.Int64Value(ReadSmallBlob(reader, a.ConnectionLimits.SerializationBufferMaxReadSize))));
						attributes.Add(new nb.AttributeData("attributes", new ps.AttributeValue(ReadSmallBlob(reader, a.ConnectionLimits.SerializationBufferMaxReadSize))));
						attributes.Add(new nb.AttributeData("lastWriteTime", new ValueTypes.DateTimeValue(ReadSmallBlob(reader, a.ConnectionLimits.SerializationBufferMaxReadSize))));
						attributes.Add(new nb.AttributeData("securityDescriptor", new StringBlobs.StringBlob(ReadSmallBlob(reader, a.ConnectionLimits.SerializationBufferMaxReadSize))));
						contentLength = reader.ReadInt64();
						// A marker of 1 means the content was already consumed. The entry then
						// starts with StreamConsumed set, so GetStream returns null.
						if (reader.ReadChar() == 1)
						{
							flags |= ResourceFlags.StreamConsumed;
						}
						packageSource.RegisterProvider(objectName, filePathProviderType);
						break;
					}
				default:
					// Any other entry kind is rejected.
					throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.UnexpectedEntryType, entryKind);
			}
		}
		protected override void Dispose(bool disposing)
		{
			// Children and owned entries are unlinked before each is disposed. base.Dispose runs
			// in finally, so it still happens if a child's Dispose throws.
			try
			{
				if (disposing)
				{
					if (this.contentStream != null)
					{
						this.contentStream.Dispose();
						this.contentStream = null;
					}
					if (this.children != null)
					{
						while (children.First != null)
						{
							PackageEntry tmp = children.First.Value;
							children.RemoveFirst();
							tmp.Dispose();
						}
						children = null;
					}
					if (this.ownedEntries != null)
					{
						while (ownedEntries.First != null)
						{
							PackageEntry tmp = ownedEntries.First.Value;
							ownedEntries.RemoveFirst();
							tmp.Dispose();
						}
						ownedEntries = null;
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		public override Access.AccessFlags EntryFlags
		{
			get
			{
				// Maps Delete, Write and Read one to one onto access flags, then adds
				// AllowSameKind for files and anything with content. For example, a file header
				// gives Read plus AllowSameKind.
				Access.AccessFlags change = Access.AccessFlags.None;
				if ((flags & ResourceFlags.Delete) == ResourceFlags.Delete)
				{
					change |= Access.AccessFlags.Delete;
				}
				if ((flags & ResourceFlags.Write) == ResourceFlags.Write)
				{
					change |= Access.AccessFlags.Write;
				}
				if ((flags & ResourceFlags.Read) == ResourceFlags.Read)
				{
					change |= Access.AccessFlags.Read;
				}
				// A file is a file with a stream, as on disk, which parameter entries may rewrite; so is
				// an object whose header says it carries content (a database's script, a certificate,
				// an assembly), whose content a package then stores.
				if (objectName == "filePath" || HasContent)
				{
					change |= Access.AccessFlags.AllowSameKind;
				}
				return change;
			}
		}
		/// <summary>
		/// A file's content may be rewritten by the parameter entries that name it, as a file on
		/// disk may.
		/// </summary>
		public override bool IsParameterizable
		{
			get
			{
				return objectName == "filePath";
			}
		}
		/// <summary>
		/// A payload with the object's content belongs to it (its header carries the Read flag).
		/// </summary>
		public override bool HasContent
		{
			get
			{
				return (flags & ResourceFlags.Read) == ResourceFlags.Read;
			}
		}
		public override string ProviderName
		{
			get
			{
				return this.objectName;
			}
		}
		public override nb.AttributeData CreateKeyAttributeData()
		{
			return keyAttribute;
		}
		public override dk.ObjectResolver GetObjectResolver()
		{
			return PrivateSource.GetProvider(ProviderName);
		}
		public override XPathNavigator Navigator
		{
			get
			{
				return PrivateSource.ManifestNavigator;
			}
		}
		public override bool IsReadOnly
		{
			get
			{
				// True while the content has not been handed out. GetStream sets StreamConsumed,
				// and SetContentStream clears it.
				if ((flags & ResourceFlags.StreamConsumed) == ResourceFlags.StreamConsumed)
				{
					return false;
				}
				return true;
			}
		}
		public override bool IsRequired
		{
			get
			{
				if ((flags & ResourceFlags.Required) == ResourceFlags.Required)
				{
					return true;
				}
				return false;
			}
		}
		public override Stream GetStream()
		{
			// Hands the content stream out once and gives up ownership of it. If no stream is
			// loaded yet, the shared reader processes entries for this sourceId, which must supply
			// it through SetContentStream. After the handover the field is cleared and
			// StreamConsumed is set, so a second call returns null until SetContentStream is
			// called again.
			Stream ret = null;
			if (IsReadOnly)
			{
				if (this.contentStream == null)
				{
					PrivateSource.ProcessEntries(sourceId, false);
					if (this.contentStream == null)
					{
						// Processing the entries for this id still left no content stream.
						throw new Microsoft.Web.Deployment.DeploymentException(new InvalidOperationException(), String.Empty);
					}
				}
				this.flags |= ResourceFlags.StreamConsumed;
				ret = this.contentStream;
				this.contentStream = null;
			}
			return ret;
		}
		/// <summary>
		/// The stream is read once: its content is kept in a temporary file, whose hash this is and
		/// which the entry's content then reads.
		/// </summary>
		public override string ContentHash
		{
			get
			{
				// Each read with content copies the whole content. GetStream is consumed into a
				// temporary file, the first read stream over that file is set only for
				// base.ContentHash, and the second replaces it so GetStream afterwards gets a
				// fresh stream over the same file. Without content the base hash is returned and
				// nothing is read.
				if (!HasContent)
				{
					return base.ContentHash;
				}
				ur.TempFile content = ur.TempFile.Create(".payload", Context);
				using (Stream stream = GetStream())
				using (Stream copy = content.GetWriteStream())
				{
					stream.CopyTo(copy);
				}
				SetContentStream(content.GetFileReadStream());
				string hash = base.ContentHash;
				SetContentStream(content.GetFileReadStream());
				return hash;
			}
		}
		public override long Size
		{
			get
			{
				return contentLength;
			}
			set
			{
				contentLength = value;
			}
		}

		public override void GetAttributes(aab.AttributeWriter writer)
		{
			// All listed attributes are written first, so the writer holds them when the stored
			// exception is thrown.
			foreach (nb.AttributeData kad in attributes)
			{
				writer.Add(kad);
			}
			if (this.storedException != null)
			{
				throw new Microsoft.Web.Deployment.DeploymentException(this.storedException.Message, this.storedException);
			}
		}

		/// <summary>
		/// The object's path below the root of the sync, as its parent entry names it when it
		/// hands it out: the root's children are the entries of the manifest the registry wraps
		/// every provider in, named by their place ("Child1", "Child2" ...), as are the entries of a
		/// declared provider or of a provider built from a fixed manifest (webServer); below them a
		/// folder, file or registry key is named by its key below its parent's path (empty for an
		/// entry of the manifest, and for a folder below an object of another kind, an application's
		/// or a virtual directory's, which is the root of its own tree, as on this machine), and
		/// other objects (configuration elements, registry values ...) have no path, as their
		/// objects on this machine have none.
		/// </summary>
		public override string Path
		{
			get
			{
				return path;
			}
		}

		/// <summary>
		/// The entry's children: those read so far, then the rest of them, read from the stream up
		/// to the end of the entry's children (other entries' payloads met on the way are kept).
		/// </summary>
		public override IEnumerable<acp.ProviderBase> GetChildProviders()
		{
			// Pulls children from the shared reader until it returns null. A skipped entry reads
			// no more, and children already read are still named and returned. Paths are
			// recomputed on every call.
			while (!skipped && children != null)
			{
				PackageEntry child = PrivateSource.ReadObjectUntil(sourceId, true);
				if (child == null)
				{
					break;
				}
				AddChild(child);
			}
			int entryNumber = 0;
			foreach (PackageEntry child in children)
			{
				// For example, a child file keyed a.txt below a folder whose basePath is "site"
				// gets "site\a.txt". Under a versionless or manifest entry, the third child gets
				// "Child3" whatever its kind.
				if (sourceVersion == -1 || ks.XmlConfigProvider.IsManifest(Info))
				{
					child.path = "Child" + (++entryNumber).ToString(System.Globalization.CultureInfo.InvariantCulture);
					child.basePath = String.Empty;
				}
				else
				{
					child.path = child.objectName == "dirPath" && objectName != "dirPath" ? String.Empty : GetChildPath(basePath, child.objectName, child.keyAttribute);
					child.basePath = child.path;
				}
			}
			return children;
		}

		/// <summary>
		/// The path of a stored child of that kind and key below an object whose children are named
		/// below basePath: a folder, file or registry key by its key, as its object on this machine
		/// is; null for other objects.
		/// </summary>
		internal static string GetChildPath(string basePath, string objectName, nb.AttributeData key)
		{
			// For example, basePath "web" and key "bin" give "web\bin". A null or empty basePath
			// gives the key text alone, and a null key gives null for any kind.
			if (key == null || (objectName != "dirPath" && objectName != "filePath" && objectName != "regKey"))
			{
				return null;
			}
			return String.IsNullOrEmpty(basePath) ? key.Value.ValueText : basePath + "\\" + key.Value.ValueText;
		}

#region add from sync only
		/// <summary>
		/// only for childmanifest objectSourceadapter's get enumerator
		/// </summary>
		/// <param name="childObject"></param>
		public void AddChild(PackageEntry childObject)
		{
			// Once Dispose has nulled children, an added child is disposed at once rather than
			// kept.
			if (this.children != null)
			{
				this.children.AddLast(childObject);
			}
			else
			{
				childObject.Dispose();
			}
		}
		public void MarkAsSkipped()
		{
			// Stops GetChildProviders from reading further children from the stream.
			this.skipped = true;
		}
		public void SetContentStream(Stream stream)
		{
			// The entry now owns the stream and disposes it on Dispose unless GetStream hands it
			// out first. Clearing StreamConsumed lets GetStream return it; passing null leaves the
			// flag unchanged.
			this.contentStream = stream;
			if (this.contentStream != null)
			{
				flags &= ~ResourceFlags.StreamConsumed;
			}
		}
#endregion
		private static byte[] ReadBlob(BinaryReader reader)
		{
			return StreamHelper.ReadByteArray(reader);
		}
		private static byte[] ReadSmallBlob(BinaryReader reader, uint extraEncodedLength)
		{
			byte[] val;
			// A blob that cannot be read within the given size limit is reported as an archive
			// format error.
			if (!StreamHelper.TryReadBytes(reader, out val, extraEncodedLength))
			{
				throw new zg.DeployException(Keys.KeyCode.ArchiveFormatError, Deployment.Resources.StringResources.BufferTooLargeError, Deployment.Resources.StringResources.BufferTooLargeError);
			}
			return val;
		}
		private static string ReadString(BinaryReader reader)
		{
			return StreamHelper.ReadString(reader);
		}
		private static string ReadString(BinaryReader reader, uint extraEncodedLength)
		{
			string ret;
			// Same limit rule as ReadSmallBlob, for strings, with the large-string error message.
			if (!StreamHelper.TryReadString(reader, out ret, extraEncodedLength))
			{
				throw new zg.DeployException(Keys.KeyCode.ArchiveFormatError, Deployment.Resources.StringResources.DeserializeLargeStringError, Deployment.Resources.StringResources.DeserializeLargeStringError);
			}
			return ret;
		}
		public int SourceId
		{
			get
			{
				return sourceId;
			}
		}
		public int ExtraId
		{
			get
			{
				return extraId;
			}
		}
		public int SourceVersion
		{
			get
			{
				return sourceVersion;
			}
		}
		private PackageReaders.PackageStreamReader PrivateSource
		{
			get
			{
				return this.packageSource;
			}
		}
		public override qk.AccessControlList Definition
		{
			get
			{
				return PrivateSource.RemoteParameters;
			}
		}
		public override void UpdateDeclaredParameters(qk.AccessControlList declaredParameters)
		{
		}
		public static int FormatVersionMin { get { return a.ConnectionLimits.SerializationBufferSize; } }
		public static int FormatVersionMax { get { return a.ConnectionLimits.TraceEventBufferSize; } }
		/// <summary>
		/// Provider type names registered with the reader for folder and file entries, taken from
		/// the assembly identities of these two types.
		/// </summary>
		private static string dirPathProviderType = AssemblyLoading2.AssemblyLoader.GetAssemblyIdentity(typeof(FilePaths.FilePathProvider));
		private static string filePathProviderType = AssemblyLoading2.AssemblyLoader.GetAssemblyIdentity(typeof(DeployProviders.DeployProvider));
	}
}
