/*
 * Parses an XML manifest into a tree of path nodes that hold rules, and reads, edits and writes
 * deployment packages kept either as one zip file or as a folder. On load, a package fills a path
 * tree with one entry record per stored item: zip packages from the central directory, folder
 * packages from the files on disk. It then reads archive.xml (or a legacy manifest),
 * systemInfo.xml and parameters.xml from those entries. On commit, the XML files are regenerated
 * into the tree and the tree is written back: as a new zip that replaces the package file, or as
 * files and folders in the package folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;
using dk;

namespace Manifests2
{
	using Deployment.Session;
	using LocationConfig;
	using PathTree2;
	using XmlUtilities;

	/// <summary>
	/// Holds a parsed manifest file and a path tree whose nodes carry the rules read from its
	/// top-level elements.
	/// </summary>
	internal class ManifestDocument
	{
		private string _loc;

		private XmlDocument _doc;

		/// <summary>
		/// Root of the rule tree; rules from elements other than location, and every location
		/// subtree, hang from here.
		/// </summary>
		private PathNode _rootAccess;

		/// <summary>
		/// Loads the manifest at loc and sorts each direct child element of the root into the tree.
		/// A location element's rule goes to the node named by its path attribute, created when
		/// missing; any other element's rule goes to the root.
		/// </summary>
		public ManifestDocument(DeploymentContext context, string loc)
		{
			_rootAccess = new PathNode(this, null, "");
			using (StreamReader input = new StreamReader(loc))
			{
				using (XmlReader reader = XmlReader.Create(input, XmlHelper.CreateSafeReaderSettings()))
				{
					XmlDocument xmlDocument3 = this._doc = new XmlDocument();
					// No resolver, so external entities and DTDs are not fetched while loading.
					xmlDocument3.XmlResolver = null;
					this._doc.PreserveWhitespace = true;
					this._doc.Load(reader);
					this._loc = loc;
					foreach (XmlNode childNode in _doc.DocumentElement.ChildNodes)
					{
						// Comments, whitespace and other non-element children carry no rules and
						// are skipped.
						if (!(childNode is XmlElement xmlElement))
						{
							continue;
						}
						if (xmlElement.Name == "location")
						{
							string attribute = xmlElement.GetAttribute("path");
							PathNode directoryAccess = _rootAccess.FindOrCreate(attribute, true);
							directoryAccess.AddRule(new ds.ManifestRule(xmlElement, context, _loc));
						}
						else
						{
							_rootAccess.AddRule(new ds.ManifestRule(xmlElement, context, _loc));
						}
					}
				}
			}
		}

		/// <summary>
		/// Looks a path up without creating nodes, unlike the constructor and ResolveLocation,
		/// which pass true.
		/// </summary>
		public PathNode GetLocation(string path)
		{
			return _rootAccess.FindOrCreate(path, false);
		}

		public XmlDocument Document
		{
			get
			{
				return _doc;
			}
		}

		public string SourcePath
		{
			get
			{
				return _loc;
			}
		}

		/// <summary>
		/// Builds the node key as provider name, slash, and the item's path attribute, with leading
		/// slashes trimmed. For example, provider "contentPath" with path "site/app" gives
		/// "contentPath/site/app", and an empty provider name with path "x" gives "/x", trimmed to
		/// "x". The node is created when missing.
		/// </summary>
		public acp.ProviderBase ResolveLocation(DeploymentContext context, fy.SyncItem syncItem, string providerName)
		{
			string text = syncItem.Attributes["path"].GetValue<string>();
			string text2 = providerName + "/" + text;
			text2 = text2.TrimStart('/');
			PathNode directoryAccess = _rootAccess.FindOrCreate(text2, true);
			return new LocationProvider(context, directoryAccess, providerName);
		}
	}
}

namespace Archiving2
{
	using a;
	using aag;
	using abn;
	using acd;
	using an;
	using App.Temp;
	using Archiving;
	using bt;
	using d;
	using Deployment.Resources;
	using Deployment.Session;
	using Deployment.Settings2;
	using Deployment2;
	using ErrorTracing;
	using fg;
	using FileStreams;
	using FileSystem;
	using fy;
	using gv;
	using Keys;
	using kr;
	using lk;
	using Manifests3;
	using ManifestXml;
	using Paths2;
	using ProviderContexts;
	using pt;
	using qk;
	using rf;
	using SettingsBase;
	using Streams;
	using xj;
	using XmlUtilities;
	using zg;
	using ZipArchive;
	using Services.CommitOps;

	/// <summary>
	/// A deployment package, either a zip file or a folder, exposed as a tree of entry records
	/// keyed by entry path. Load2 fills the tree and reads the manifest; CommitChanges regenerates
	/// the XML entries and writes everything back.
	/// </summary>
	internal class DeploymentPackage : ArchiveSessionBase, IDisposable, IFileSystemProvider
	{
		/// <summary>
		/// Stays at the library's own version until a systemInfo.xml is read; legacy packages keep
		/// it.
		/// </summary>
		private Version _sourceManifestRuntimeVersion = SettingsBaseType.Version;

		private BinaryReader _zipInputFile;

		private TempFileWriter _zipFile;

		private BinaryWriter _zipOutputFile;

		/// <summary>
		/// Caches extension-to-content-type lookups for IsCompressible, case-insensitively, so
		/// ".JPG" and ".jpg" share one entry.
		/// </summary>
		private Dictionary<string, string> _contentTypeMap;

		private string _containerLoc;

		private bool _logFiles;

		private ManifestXmlDocument _doc;

		/// <summary>
		/// System info fetched from a sync item by LoadSystemInfo; when set it takes precedence
		/// over the loaded _systemInfo on commit.
		/// </summary>
		private XPathNavigator _systemInfoParameters;

		private XPathNavigator _systemInfo;

		private ObjectResolverCollection _contentTypes;

		private EncryptionProvider _providerSettings;

		private AccessControlList _parameters;

		private ProviderContext _providerContext;

		private PathNode _fileSystemAccess;

		/// <summary>
		/// Set when the package has no archive.xml; entry paths then have no "Content\" prefix.
		/// </summary>
		private bool _legacyManifest;

		/// <summary>
		/// Set for a package kept as a folder (an archive folder) rather than as a zip file.
		/// </summary>
		private bool _isFolder;

		/// <summary>
		/// Names of the package's own XML files; ShouldTimestampPath uses them so extraction skips
		/// these files.
		/// </summary>
		private static string[] _timestampExcludePaths = new string[] { "archive.xml", "manifest.xml", "manifest_v2.xml", "parameters.xml", "systemInfo.xml" };

		public string PackagePath
		{
			get
			{
				return _containerLoc;
			}
		}

		public ObjectResolverCollection ContentTypes
		{
			get
			{
				return _contentTypes;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return _logFiles;
			}
			set
			{
				_logFiles = value;
			}
		}

		public EncryptionProvider Options
		{
			get
			{
				return _providerSettings;
			}
		}

		/// <summary>
		/// Maps a file-system path to a package entry name by encoding its root. ':' becomes "_C",
		/// '\' becomes "_S" and '_' becomes "_N", so root characters cannot clash with the markers.
		/// For example, "C:\site\a.txt" has root "C:\", trimmed to "C:", which gives
		/// "Content/C_C/site/a.txt". A UNC root such as "\\srv\share" becomes "_S_Ssrv_Sshare".
		/// </summary>
		public string ToEntryPath(string pathEx)
		{
			if (string.IsNullOrEmpty(pathEx))
			{
				pathEx = string.Empty;
			}
			string text = string.Empty;
			if (!_legacyManifest)
			{
				text = "Content\\";
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(text);
			string pathRoot = Path.GetPathRoot(pathEx);
			// The root's trailing backslash is dropped before encoding, so the rest of the path
			// keeps its own leading separator.
			pathRoot = pathRoot.TrimEnd('\\');
			string text2 = pathEx.Substring(pathRoot.Length);
			for (int i = 0; i < pathRoot.Length; i++)
			{
				if (pathRoot[i] == ':')
				{
					stringBuilder.Append("_C");
				}
				else if (pathRoot[i] == '\\')
				{
					stringBuilder.Append("_S");
				}
				else if (pathRoot[i] == '_')
				{
					stringBuilder.Append("_N");
				}
				else
				{
					stringBuilder.Append(pathRoot[i]);
				}
			}
			stringBuilder.Append(text2);
			// Entry names always use forward slashes, as stored in the zip.
			return stringBuilder.ToString().Replace('\\', '/');
		}

		public bool UsesLegacyLayout
		{
			get
			{
				return _legacyManifest;
			}
		}

		/// <summary>
		/// Created on first use over a temp file; Dispose closes it before the temp file is
		/// removed.
		/// </summary>
		public BinaryWriter Writer
		{
			get
			{
				if (_zipOutputFile == null)
				{
					_zipOutputFile = new BinaryWriter(OutputFileBackingStore.GetWriteStream());
				}
				return _zipOutputFile;
			}
		}

		private TempFileWriter OutputFileBackingStore
		{
			get
			{
				if (_zipFile == null)
				{
					_zipFile = new TempFileWriter(".zipfile");
				}
				return _zipFile;
			}
		}

		/// <summary>
		/// The tree root is a dirPath node named after the package location; the manifest document
		/// also ignores external resources.
		/// </summary>
		public DeploymentPackage(string containerLoc, string endpointLocation)
		{
			_containerLoc = containerLoc;
			_contentTypeMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			_contentTypes = new ObjectResolverCollection();
			_fileSystemAccess = new PathNode(_containerLoc, "dirPath");
			_parameters = new AccessControlList();
			_providerSettings = EncryptionProvider.Create(endpointLocation);
			ManifestXmlDocument xmlDocument3 = _doc = new ManifestXmlDocument();
			xmlDocument3.XmlResolver = null;
			_providerContext = new ProviderContext(this);
		}

		/// <summary>
		/// A package kept as a folder (an archive folder): its entries are the folder's files and
		/// folders under the same names.
		/// </summary>
		public DeploymentPackage(string containerLoc, string endpointLocation, bool isFolder) : this(containerLoc, endpointLocation)
		{
			_isFolder = isFolder;
		}

		/// <summary>
		/// Closes the writer before disposing the temp file it writes into, then closes the zip
		/// reader; each is nulled so a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (_zipOutputFile != null)
			{
				_zipOutputFile.Close();
				_zipOutputFile = null;
			}
			if (_zipFile != null)
			{
				_zipFile.Dispose();
				_zipFile = null;
			}
			if (_zipInputFile != null)
			{
				_zipInputFile.Close();
				_zipInputFile = null;
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Looks up the encoded entry for a file-system path and returns its security descriptor,
		/// write time, size and attributes. Throws ZipStreamNotFound when the entry is missing.
		/// </summary>
		public FileMetadata.FileEntry GetFileSystemContext(string path)
		{
			string text = ToEntryPath(path);
			PathNode directoryAccess = _fileSystemAccess.FindNode(text);
			if (directoryAccess == null)
			{
				throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ZipStreamNotFound, new object[] { text, PackagePath });
			}
			ZipEntryRecord entry = directoryAccess.ResolvedItem;
			return new FileMetadata.FileEntry(entry.ReadSecurityDescriptor(), entry.GetLastWriteTime(), entry.UncompressedSize, entry.Attributes);
		}

		/// <summary>
		/// Writes archive.xml and systemInfo.xml, plus parameters.xml only when parameters exist,
		/// into the path tree, then rewrites the package file and restricts its access. When there
		/// are no parameters, any stale parameters.xml entry is removed so it is not carried into
		/// the new archive. A package kept as a folder writes there the entries stored or changed in
		/// this session, and an archive session the three files (making the folder when missing).
		/// </summary>
		public void CommitChanges(ArchiveOptions options)
		{
			// A folder package writes each top-level node through WriteItem, sharing one byte
			// counter across all of them. The session then writes the XML files into the folder.
			if (_isFolder)
			{
				kd.DeploymentContext archive = new kd.DeploymentContext(_containerLoc, options.Context, _contentTypes, _parameters);
				// System info from a sync item wins over what was loaded from the package.
				archive.ManagedSystemInfo = (_systemInfoParameters != null) ? _systemInfoParameters : _systemInfo;
				ArchiveSession session = new ArchiveSession(archive, _doc, true, true);
				uint used = 0u;
				foreach (PathNode child in _fileSystemAccess.Children.Values)
				{
					WriteItem(child, _containerLoc, ref used, ConnectionLimits.MaxBufferSize, ConnectionLimits.MaxBufferSize == 0);
				}
				session.CommitChanges(options);
				return;
			}
			// Resolver attributes are written into the manifest before it is saved, so archive.xml
			// reflects the current content types.
			SettingsElement.WriteResolverAttributes(_doc, _contentTypes);
			using (TempFileWriter archiveFile = new TempFileWriter("archive.xml"))
			{
				using (Stream stream = archiveFile.GetWriteStream())
				{
					using (XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8))
					{
						writer.Formatting = System.Xml.Formatting.Indented;
						_doc.Save(writer);
					}
				}
				PathNode directoryAccess = _fileSystemAccess.EnsureNode("archive.xml", "filePath", false);
				// The record is built while the temp file and its read stream still exist; both go
				// away when the using blocks end.
				using (Stream input = archiveFile.GetFileReadStream())
				{
					directoryAccess.ManifestItem = new ZipEntryRecord("archive.xml", input, this);
				}
			}
			using (TempFileWriter systemInfoFile = new TempFileWriter("systemInfo.xml"))
			{
				using (Stream stream2 = systemInfoFile.GetWriteStream())
				{
					using (XmlTextWriter writer2 = new XmlTextWriter(stream2, Encoding.UTF8))
					{
						writer2.Formatting = System.Xml.Formatting.Indented;
						XPathNavigator navigator = (_systemInfoParameters != null) ? _systemInfoParameters : _systemInfo;
						navigator.WriteSubtree(writer2);
						writer2.Flush();
					}
				}
				PathNode directoryAccess2 = _fileSystemAccess.EnsureNode("systemInfo.xml", "filePath", false);
				using (Stream input2 = systemInfoFile.GetFileReadStream())
				{
					directoryAccess2.ManifestItem = new ZipEntryRecord("systemInfo.xml", input2, this);
				}
			}
			// parameters.xml is only produced when at least one parameter exists.
			if (_parameters != null && _parameters.Count > 0)
			{
				using (TempFileWriter parametersFile = new TempFileWriter("parameters.xml"))
				{
					using (Stream stream3 = parametersFile.GetWriteStream())
					{
						using (XmlTextWriter writer3 = new XmlTextWriter(stream3, Encoding.UTF8))
						{
							writer3.Formatting = System.Xml.Formatting.Indented;
							_parameters.CreateNavigator().WriteSubtree(writer3);
							writer3.Flush();
						}
					}
					PathNode directoryAccess3 = _fileSystemAccess.EnsureNode("parameters.xml", "filePath", false);
					using (Stream input3 = parametersFile.GetFileReadStream())
					{
						directoryAccess3.ManifestItem = new ZipEntryRecord("parameters.xml", input3, this);
					}
				}
			}
			else
			{
				// Without parameters, an entry loaded from the old package is dropped so
				// WriteArchive does not copy it forward.
				_fileSystemAccess.Children.Remove("parameters.xml");
			}
			// Writes every record in the tree to a new zip, then moves it over the package path.
			WriteArchive(_containerLoc, options.Context);
			// Access control is only applied on Windows.
			if (!jc.RuntimeContext.IsNonWindowsPlatform) ApplyPackageSecurity(options);
		}

		/// <summary>
		/// Sets the package file's security descriptor and adds full control for the current user.
		/// Failures from missing privileges or denied access are traced on the context instead of
		/// thrown, so the commit still succeeds.
		/// </summary>
		private void ApplyPackageSecurity(ArchiveOptions options)
		{
			PackageFileSecurity security = new PackageFileSecurity();
			security.SetSecurityDescriptorSddlForm("D:PAI(A;;FA;;;BA)(A;OICIIO;FA;;;BA)");
			FileAccessRule rule = new FileAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow);
			security.AddRule(rule);
			try
			{
				FileOperations.SetAccessControl(_containerLoc, security);
			}
			catch (PrivilegeNotHeldException inner)
			{
				ErrorTraceException traceEvent = new ErrorTraceException(inner);
				options.Context.Trace(traceEvent);
			}
			catch (UnauthorizedAccessException inner2)
			{
				ErrorTraceException traceEvent2 = new ErrorTraceException(inner2);
				options.Context.Trace(traceEvent2);
			}
		}

		private static FileStream OpenReadStream(string path)
		{
			return FileStreamFactory.OpenFileStream(path, FileMode.Open, FileAccess.Read);
		}

		/// <summary>
		/// Reads the zip central directory into the path tree (a package kept as a folder reads its
		/// files), then loads the manifest, system info and parameters. Zip packages without
		/// archive.xml are treated as the legacy layout.
		/// </summary>
		public void Load2()
		{
			if (_isFolder)
			{
				LoadFolder();
				return;
			}
			_zipInputFile = new BinaryReader(OpenReadStream(_containerLoc));
			// The file must start with a zip local file header signature; anything else is
			// rejected before parsing.
			if (_zipInputFile.ReadInt32() != 67324752)
			{
				throw new Microsoft.Web.Deployment.DeploymentException(StringResources.UnsupportedZipFileFormat, new object[] { _containerLoc });
			}
			try
			{
				// The end-of-central-directory record is at least 22 bytes, so the scan starts
				// there.
				_zipInputFile.BaseStream.Seek(-22L, SeekOrigin.End);
				while (_zipInputFile.ReadInt32() != 101010256)
				{
					// Each failed 4-byte read moves forward 4, so seeking back 5 steps the start
					// back one byte per try. Scanning past the file start makes Seek throw
					// IOException, which is caught below.
					_zipInputFile.BaseStream.Seek(-5L, SeekOrigin.Current);
				}
				// Skips the disk numbers, entry counts and directory size (2+2+2+2+4 bytes) to
				// reach the central directory offset.
				_zipInputFile.BaseStream.Seek(12L, SeekOrigin.Current);
				uint num = _zipInputFile.ReadUInt32();
				_zipInputFile.BaseStream.Seek(num, SeekOrigin.Begin);
				// Reads central directory headers until a different signature appears; each record
				// is hung on the tree under its name and type.
				while (_zipInputFile.ReadInt32() == 33639248)
				{
					ZipEntryRecord fileStoreAccess = new ZipEntryRecord(_zipInputFile);
					_fileSystemAccess.EnsureNode(fileStoreAccess.EntryName, fileStoreAccess.EntryType, false).ManifestItem = fileStoreAccess;
				}
			}
			catch (IOException)
			{
				throw new Microsoft.Web.Deployment.DeploymentException(StringResources.UnsupportedZipFileFormat, new object[] { _containerLoc });
			}
			LoadManifest();
		}

		/// <summary>
		/// Reads a package kept as a folder, which must hold archive.xml: the manifest, system info
		/// and parameters, then the entries the manifest's objects name (a stored folder or file
		/// under its entry path, an object's stream under its stored path), each entry reading its
		/// file in the folder.
		/// </summary>
		private void LoadFolder()
		{
			// archive.xml is the one required file in a folder package; other files are added only
			// when present.
			if (!File.Exists(Path.Combine(_containerLoc, "archive.xml")))
			{
				throw new Microsoft.Web.Deployment.DeploymentException(StringResources.CannotLoadXmlFile, new object[] { "archive.xml" });
			}
			foreach (string name in new string[] { "archive.xml", "systemInfo.xml", "parameters.xml" })
			{
				AddFolderEntry(name);
			}
			// The manifest must be loaded before its elements can name the remaining entries.
			LoadManifest();
			// Every descendant element is checked. Settings elements add the entry for their path
			// attribute, and elements with a stored stream path add that path with backslashes
			// turned into slashes.
			foreach (XmlElement element in _doc.DocumentElement.SelectNodes(".//*"))
			{
				if (element.Name.StartsWith(SettingsElement.Prefix, StringComparison.Ordinal))
				{
					AddFolderEntry(ToEntryPath(element.GetAttribute("path")));
				}
				if (element.HasAttribute(SettingsElement.StreamRelativeFilePathAttribute))
				{
					AddFolderEntry(element.GetAttribute(SettingsElement.StreamRelativeFilePathAttribute).Replace('\\', '/'));
				}
			}
		}

		/// <summary>
		/// Adds the file or folder at the entry path of a package kept as a folder, and what such a
		/// folder holds, when it is there.
		/// </summary>
		private void AddFolderEntry(string entryPath)
		{
			// Registers the file or folder at entryPath with a record that reads it from disk,
			// then walks a folder's contents recursively. A missing path adds nothing; a path seen
			// again replaces the earlier record.
			string path = Path.Combine(_containerLoc, entryPath);
			bool isDirectory = Directory.Exists(path);
			if (isDirectory || File.Exists(path))
			{
				_fileSystemAccess.EnsureNode(entryPath, isDirectory ? "dirPath" : "filePath", false).ManifestItem = new ZipEntryRecord(entryPath, path);
			}
			if (isDirectory)
			{
				foreach (string child in Directory.GetFileSystemEntries(path))
				{
					AddFolderEntry(entryPath + "/" + Path.GetFileName(child));
				}
			}
		}

		/// <summary>
		/// Reads the manifest, system info and parameters from the entries.
		/// </summary>
		private void LoadManifest()
		{
			// archive.xml selects the current layout, where systemInfo.xml is required and gives
			// the package runtime version. Without it the package is legacy.
			PathNode directoryAccess = _fileSystemAccess.FindNode("archive.xml");
			if (directoryAccess != null)
			{
				using (Stream stream = directoryAccess.ManifestItem.OpenDataStream())
				{
					_doc.LoadFromStream(stream, "archive.xml");
				}
				directoryAccess = _fileSystemAccess.FindNode("systemInfo.xml");
				if (directoryAccess == null)
				{
					throw new Microsoft.Web.Deployment.DeploymentException(StringResources.CannotLoadXmlFile, new object[] { "systemInfo.xml" });
				}
				using (Stream input = directoryAccess.ManifestItem.OpenDataStream())
				{
					using (XmlReader reader = XmlReader.Create(input, XmlHelper.CreateSafeReaderSettings()))
					{
						XPathDocument xPathDocument = new XPathDocument(reader);
						_systemInfo = xPathDocument.CreateNavigator();
						_sourceManifestRuntimeVersion = new OperatingSystemInfo(_systemInfo.Clone()).RuntimeVersion;
					}
				}
			}
			else
			{
				// Set before the alias loop below, whose ToEntryPath calls then omit the
				// "Content\" prefix.
				_legacyManifest = true;
				// manifest_v2.xml is preferred; manifest.xml is the fallback.
				string text = "manifest_v2.xml";
				directoryAccess = _fileSystemAccess.FindNode(text);
				if (directoryAccess == null)
				{
					text = "manifest.xml";
					directoryAccess = _fileSystemAccess.FindNode(text);
				}
				if (directoryAccess != null)
				{
					using (Stream stream2 = directoryAccess.ManifestItem.OpenDataStream())
					{
						_doc.LoadFromStream(stream2, text);
					}
				}
				else
				{
					// With no manifest at all, a built-in manifest with one contentPath element
					// for "." is used.
					using (StringReader input2 = new StringReader("<DorvoDex.contentPath>\r\n    <contentPath path='.' />\r\n</DorvoDex.contentPath>"))
					{
						using (XmlReader reader2 = XmlReader.Create(input2, XmlHelper.CreateSafeReaderSettings()))
						{
							_doc.Load(reader2);
						}
					}
				}
				_doc.NormalizeManifest(_providerContext);
			}
			// parameters.xml is optional in both layouts; its parameters are added to the shared
			// list.
			directoryAccess = _fileSystemAccess.FindNode("parameters.xml");
			if (directoryAccess != null)
			{
				using (Stream reader3 = directoryAccess.ManifestItem.OpenDataStream())
				{
					ManifestXmlDocument xmlDocument = new ManifestXmlDocument();
					xmlDocument.XmlResolver = null;
					xmlDocument.LoadFromStream(reader3, "parameters.xml");
					_parameters.AddParameters(xmlDocument.CreateNavigator(), "parameters.xml");
				}
			}
			// Each alias points a second entry name at an existing record, with the same entry
			// type. The source entry must already exist, or ZipStreamNotFound is thrown.
			foreach (KeyValuePair<string, string> redirectedPath in _doc.Aliases)
			{
				string path = ToEntryPath(redirectedPath.Key);
				PathNode directoryAccess2 = _fileSystemAccess.FindNode(path);
				if (directoryAccess2 == null)
				{
					throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ZipStreamNotFound, new object[] { path, PackagePath });
				}
				string path2 = ToEntryPath(redirectedPath.Value);
				_fileSystemAccess.EnsureNode(path2, directoryAccess2.ManifestItem.EntryType, true).ManifestItem = directoryAccess2.ManifestItem;
			}
		}

		/// <summary>
		/// Decides whether a file is worth compressing from its content type and length. For
		/// example, ".jpg" with "image/jpeg" gives false, a 100-byte ".txt" gives false, and a
		/// 4000-byte ".txt" gives true.
		/// </summary>
		public bool IsCompressible(string filePath, int fileLength)
		{
			string text = Path.GetExtension(filePath.Replace('/', '\\'));
			string value = null;
			_contentTypeMap.TryGetValue(text, out value);
			if (value == null)
			{
				using (RegistryKey registryKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(text))
				{
					if (registryKey != null)
					{
						value = (string)registryKey.GetValue("Content Type");
						if (value != null)
						{
							// Only extensions whose registry key has a content type are cached, so
							// unknown extensions query the registry on every call.
							_contentTypeMap.Add(text, value);
						}
					}
				}
			}
			if (value != null && (value.Contains("video/") || value.Contains("image/") || value.Contains("compressed")))
			{
				return false;
			}
			// Files under 128 bytes are stored without compression.
			if (fileLength < 128)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes a complete zip to a temp file in three passes: a local header plus data per
		/// record, the central directory, and the end record. It then replaces the file at path
		/// with it.
		/// </summary>
		public void WriteArchive(string path, DeploymentContext context)
		{
			TempFileWriter fileStoreAccess = new TempFileWriter(".zipsave");
			try
			{
				List<ZipEntryRecord> list = new List<ZipEntryRecord>();
				_fileSystemAccess.CollectItems(list);
				using (Stream stream = fileStoreAccess.GetWriteStream())
				{
					using (BinaryWriter binaryWriter = new BinaryWriter(stream))
					{
						int num = 1;
						int fileCount = GetFileCount(list);
						foreach (ZipEntryRecord item in list)
						{
							// Checksum is used here to remember the local header offset, which the
							// central directory pass writes back.
							item.Checksum = (uint)stream.Position;
							// Local header with version 20 and flags 0, then the record's method,
							// time, CRC, sizes, name and extra field.
							binaryWriter.Write(67324752);
							binaryWriter.Write((ushort)20);
							binaryWriter.Write((ushort)0);
							binaryWriter.Write(item.CompressionMethod);
							binaryWriter.Write(item.DosDate);
							binaryWriter.Write(item.DosTime);
							binaryWriter.Write(item.Crc32);
							binaryWriter.Write(item.CompressedSize);
							binaryWriter.Write(item.UncompressedSize);
							byte[] bytes = Encoding.UTF8.GetBytes(item.EntryName);
							binaryWriter.Write((ushort)bytes.Length);
							binaryWriter.Write((ushort)item.ExtraFieldBytes.Length);
							binaryWriter.Write(bytes, 0, bytes.Length);
							binaryWriter.Write(item.ExtraFieldBytes, 0, item.ExtraFieldBytes.Length);
							// Records without a raw stream (such as folders) get only a header and
							// add no progress event.
							using (Stream stream2 = item.OpenRawStream())
							{
								if (stream2 != null)
								{
									context.Trace(new PackagingProgressEvent(num++, fileCount, item.EntryName));
									byte[] buffer = new byte[65536];
									long num2 = stream2.Length;
									// Copies exactly the stream's length in 64 KB chunks of
									// already-encoded data.
									while (num2 > 0)
									{
										int num3 = stream2.Read(buffer, 0, buffer.Length);
										num2 -= num3;
										binaryWriter.Write(buffer, 0, num3);
									}
								}
							}
						}
						// Start offset of the central directory, written into the end record.
						uint num4 = (uint)stream.Position;
						foreach (ZipEntryRecord item2 in list)
						{
							binaryWriter.Write(33639248);
							binaryWriter.Write((ushort)20);
							binaryWriter.Write((ushort)20);
							binaryWriter.Write((ushort)0);
							binaryWriter.Write(item2.CompressionMethod);
							binaryWriter.Write(item2.DosDate);
							binaryWriter.Write(item2.DosTime);
							binaryWriter.Write(item2.Crc32);
							binaryWriter.Write(item2.CompressedSize);
							binaryWriter.Write(item2.UncompressedSize);
							byte[] bytes2 = Encoding.UTF8.GetBytes(item2.EntryName);
							binaryWriter.Write((ushort)bytes2.Length);
							binaryWriter.Write((ushort)item2.ExtraFieldBytes.Length);
							binaryWriter.Write((ushort)0);
							binaryWriter.Write((ushort)0);
							binaryWriter.Write((ushort)0);
							binaryWriter.Write((uint)item2.Attributes);
							binaryWriter.Write(item2.Checksum);
							binaryWriter.Write(bytes2, 0, bytes2.Length);
							binaryWriter.Write(item2.ExtraFieldBytes, 0, item2.ExtraFieldBytes.Length);
						}
						// End record: disk numbers 0, this-disk and total entry counts, directory
						// size (end minus start) and offset, and no comment.
						uint num5 = (uint)stream.Position;
						binaryWriter.Write(101010256);
						binaryWriter.Write((ushort)0);
						binaryWriter.Write((ushort)0);
						ushort num6 = (ushort)list.Count;
						binaryWriter.Write(num6);
						binaryWriter.Write(num6);
						binaryWriter.Write(num5 - num4);
						binaryWriter.Write(num4);
						binaryWriter.Write((ushort)0);
						// The input zip is closed before the move, since the target path may be
						// the package being read.
						if (_zipInputFile != null)
						{
							_zipInputFile.Close();
						}
						// Zip offsets are 32-bit, so an output larger than uint.MaxValue fails
						// here.
						if (stream.Length > uint.MaxValue)
						{
							throw new DeployException(KeyCode.ZipPackageTooLarge, StringResources.ZipPackageTooLarge, StringResources.ZipPackageTooLarge);
						}
						stream.Close();
						// The move is retried with a sleep on sharing violations, bounded by
						// values from the context. Other IO or access errors become
						// CannotCreateFile for the path.
						int attempt = 0;
						while (true)
						{
							try
							{
								attempt++;
								FileOperations.ClearAttributes(path);
								FileOperations.MoveFile(fileStoreAccess.FilePath, path, true);
								return;
							}
							catch (IOException inner)
							{
								if (ComErrorHelper.HResultEquals(inner, NativeErrorCode.SharingViolation) && attempt <= context.TimeoutSeconds)
								{
									Thread.Sleep(context.RetryCount);
									continue;
								}
								throw new Microsoft.Web.Deployment.DeploymentException(inner, StringResources.CannotCreateFile, new object[] { path });
							}
							catch (UnauthorizedAccessException inner2)
							{
								throw new Microsoft.Web.Deployment.DeploymentException(inner2, StringResources.CannotCreateFile, new object[] { path });
							}
						}
					}
				}
			}
			finally
			{
				// The temp file is disposed whether the move succeeded or not.
				if (fileStoreAccess != null)
				{
					fileStoreAccess.Dispose();
				}
			}
		}

		/// <summary>
		/// True only for names that have an extension and are not one of the package XML files. For
		/// example, "web.config" gives true, "ARCHIVE.XML" gives false, and "Content" gives false.
		/// </summary>
		private static bool ShouldTimestampPath(string path)
		{
			if (Path.HasExtension(path))
			{
				foreach (string text in _timestampExcludePaths)
				{
					if (string.Equals(text, path, StringComparison.OrdinalIgnoreCase))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Extracts top-level file entries passing ShouldTimestampPath into filePath, keeping their
		/// write times and attributes.
		/// </summary>
		public void ExtractTo(string filePath)
		{
			if (_fileSystemAccess != null && _fileSystemAccess.Children != null)
			{
				byte[] buffer = new byte[65536];
				uint maxBufferSize = ConnectionLimits.MaxBufferSize;
				// A MaxBufferSize of 0 means no limit; otherwise used counts bytes across all
				// files and the copy fails once the total passes the limit.
				bool unlimitedBuffer = ConnectionLimits.MaxBufferSize == 0;
				uint used = 0u;
				foreach (KeyValuePair<string, PathNode> child in _fileSystemAccess.Children)
				{
					if (string.Equals(child.Value.Source, "filePath", StringComparison.OrdinalIgnoreCase) && ShouldTimestampPath(child.Key))
					{
						PathNode info = _fileSystemAccess.FindNode(child.Key);
						if (info != null)
						{
							try
							{
								bool flag = false;
								DateTime modifiedTime = info.ManifestItem.GetLastWriteTime();
								FileAttributes attributes = info.Attributes;
								string physicalPath = PathHelper.CombineWindowsPath(filePath, child.Key);
								// The destination must resolve inside filePath before anything is
								// opened.
								EnsureWithinDirectory(filePath, physicalPath);
								using (Stream src = info.ManifestItem.OpenDataStream())
								{
									using (FileStream target = FileStreamFactory.OpenFile(physicalPath, FileMode.Create))
									{
										if (unlimitedBuffer)
										{
											StreamHelper.CopyStreamWithBuffer(src, target, buffer);
										}
										else if (!StreamHelper.CopyStreamLimitedWithBuffer(src, target, buffer, ref used, maxBufferSize))
										{
											string message = StringFormatter.Format(StringResources.ZipPackageTooLargeForDeflation, new object[] { PackagePath });
											throw new DeployException(KeyCode.PackageBufferLimitExceeded, message, message);
										}
										// With the toggle on, time and attributes are set through
										// the open handle; otherwise they are set by path after
										// the file is closed.
										if (FeatureToggles.UseSafeHandles)
										{
											NativeFileApi.SetFileTime(target.SafeFileHandle, modifiedTime, attributes);
											flag = true;
										}
									}
									if (!flag)
									{
										FileOperations.SetLastWriteTime(physicalPath, modifiedTime);
										FileOperations.SetAttributes(physicalPath, attributes);
									}
								}
							}
							catch (Exception inner)
							{
								throw new DeploymentErrorException(KeyCode.CannotSavePackageFiles, inner, StringResources.ErrorTyringToSaveUserFilesInPackageToStore);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes a node under destinationDirectory recursively: dirPath nodes become folders
		/// followed by their children, and filePath nodes become files. Nodes of any other type,
		/// and null nodes, are ignored.
		/// </summary>
		internal void WriteItem(PathNode sourceDirectory, string destinationDirectory, ref uint used, uint maxBufferSize, bool unlimitedBuffer)
		{
			if (sourceDirectory == null)
			{
				return;
			}
			if (string.Equals(sourceDirectory.Source, "dirPath", StringComparison.OrdinalIgnoreCase))
			{
				// Folder paths are combined with Path.Combine and checked to stay inside the
				// destination.
				string directoryPath = Path.Combine(destinationDirectory, sourceDirectory.FullPath);
				EnsureWithinDirectory(destinationDirectory, directoryPath);
				// A package kept as a folder loses a folder deleted from a stored one (left without
				// its record), with what it holds.
				if (_isFolder && sourceDirectory.ManifestItem == null && sourceDirectory.Parent != _fileSystemAccess && sourceDirectory.Parent.ManifestItem != null)
				{
					if (DirectoryAccess.Exists(directoryPath))
					{
						DirectoryAccess.Delete(directoryPath, true);
					}
					return;
				}
				DirectoryAccess.Create(directoryPath);
				foreach (KeyValuePair<string, PathNode> child in sourceDirectory.Children)
				{
					WriteItem(child.Value, destinationDirectory, ref used, maxBufferSize, unlimitedBuffer);
				}
				return;
			}
			if (!string.Equals(sourceDirectory.Source, "filePath", StringComparison.OrdinalIgnoreCase))
			{
				return;
			}
			// A package kept as a folder loses the files deleted from it and keeps those it holds.
			if (_isFolder && sourceDirectory.ManifestItem == null)
			{
				FileOperations.DeleteFile(Path.Combine(destinationDirectory, sourceDirectory.FullPath));
				return;
			}
			// A record that already has a stored path is left as it is, so files unchanged in a
			// folder package are not rewritten.
			if (sourceDirectory.ManifestItem.StoredPath != null)
			{
				return;
			}
			// From here the copy, buffer limit and time-setting steps match those in ExtractTo.
			bool flag = false;
			DateTime modifiedTime = sourceDirectory.ManifestItem.GetLastWriteTime();
			FileAttributes attributes = sourceDirectory.Attributes;
			string physicalPath = PathHelper.CombineWindowsPath(destinationDirectory, sourceDirectory.FullPath);
			EnsureWithinDirectory(destinationDirectory, physicalPath);
			using (Stream src = sourceDirectory.ManifestItem.OpenDataStream())
			{
				using (FileStream target = FileStreamFactory.OpenFile(physicalPath, FileMode.Create))
				{
					byte[] buffer = new byte[65536];
					if (unlimitedBuffer)
					{
						StreamHelper.CopyStreamWithBuffer(src, target, buffer);
					}
					else if (!StreamHelper.CopyStreamLimitedWithBuffer(src, target, buffer, ref used, maxBufferSize))
					{
						string message = StringFormatter.Format(StringResources.ZipPackageTooLargeForDeflation, new object[] { PackagePath });
						throw new DeployException(KeyCode.PackageBufferLimitExceeded, message, message);
					}
					if (FeatureToggles.UseSafeHandles)
					{
						NativeFileApi.SetFileTime(target.SafeFileHandle, modifiedTime, attributes);
						flag = true;
					}
				}
				if (!flag)
				{
					FileOperations.SetLastWriteTime(physicalPath, modifiedTime);
					FileOperations.SetAttributes(physicalPath, attributes);
				}
			}
		}

		/// <summary>
		/// Throws unless path resolves inside baseDirectory; an empty base means the current
		/// directory. Both paths get a trailing backslash, so "C:\out\" does not accept
		/// "C:\outside\x" and base "C:\out" with "..\x" fails.
		/// </summary>
		private static void EnsureWithinDirectory(string baseDirectory, string path)
		{
			string root = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory).Replace('/', '\\').TrimEnd('\\') + "\\";
			string fullPath = Path.GetFullPath(path).Replace('/', '\\').TrimEnd('\\') + "\\";
			if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
			{
				throw new DeploymentErrorException(KeyCode.CannotSavePackageFiles, StringResources.ErrorTyringToSaveUserFilesInPackageToStore);
			}
		}

		/// <summary>
		/// Writes every top-level folder entry into a new GUID-named folder under the temp path and
		/// returns that path. If there are no folder entries, the folder may never be created.
		/// </summary>
		internal string CopyDirectoriesToTemp()
		{
			string tempPath = Path.GetTempPath();
			Guid guid = Guid.NewGuid();
			string text = Path.Combine(tempPath, guid.ToString());
			if (_fileSystemAccess != null && _fileSystemAccess.Children != null)
			{
				uint maxBufferSize = ConnectionLimits.MaxBufferSize;
				bool unlimitedBuffer = ConnectionLimits.MaxBufferSize == 0;
				uint used = 0u;
				foreach (KeyValuePair<string, PathNode> child in _fileSystemAccess.Children)
				{
					if (string.Equals(child.Value.Source, "dirPath", StringComparison.OrdinalIgnoreCase))
					{
						WriteItem(child.Value, text, ref used, maxBufferSize, unlimitedBuffer);
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Counts non-folder records, the total shown in the packaging progress events.
		/// </summary>
		private static int GetFileCount(List<ZipEntryRecord> fileList)
		{
			int num = 0;
			foreach (ZipEntryRecord file in fileList)
			{
				if (!file.IsDirectory)
				{
					num++;
				}
			}
			return num;
		}

		/// <summary>
		/// Returns the package file size truncated to uint, or 0 when the file does not exist.
		/// </summary>
		public uint GetArchiveSize()
		{
			try
			{
				FileSystem4.FileEntry fileInfo = new FileSystem4.FileEntry(_containerLoc);
				return (uint)fileInfo.FileSize;
			}
			catch (FileNotFoundException)
			{
				return 0u;
			}
		}

		/// <summary>
		/// Returns a clone so callers moving the navigator do not disturb the stored one; returns
		/// null before system info is loaded.
		/// </summary>
		public XPathNavigator SystemInfo
		{
			get
			{
				if (_systemInfo != null)
				{
					return _systemInfo.Clone();
				}
				return null;
			}
		}

		public AccessControlList Parameters
		{
			get
			{
				return _parameters;
			}
		}

		public Version PackageVersion
		{
			get
			{
				return _sourceManifestRuntimeVersion;
			}
		}

		/// <summary>
		/// Fetches system info from the sync item only on the first call; later calls keep the
		/// first result.
		/// </summary>
		public void LoadSystemInfo(SyncItem syncItem)
		{
			if (_systemInfoParameters == null)
			{
				_systemInfoParameters = (XPathNavigator)syncItem.Invoke("GetSystemInfo", new object[0]);
			}
		}

		public PathNode RootItem
		{
			get
			{
				return _fileSystemAccess;
			}
		}

		public XmlDocument Manifest
		{
			get
			{
				return _doc;
			}
		}
	}
}
