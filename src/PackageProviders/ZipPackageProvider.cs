/*
 * Exposes a deployment package as a tree of providers that can be both read and written. One root
 * provider opens the DeploymentPackage and owns it. Every provider it hands out shares that
 * package and is either an element provider over a SettingsElement of the manifest or an entry
 * provider over a PathNode of stored files and folders. Add, AddChild, Update and Delete mark the
 * package for saving on first use, change the manifest or stored entries, and refresh the
 * package's system info and resolvers. Load failures are kept and raised only when attributes are
 * first read.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using aab;
using Access;
using acp;
using Archiving2;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Settings2;
using Deployment.SyncParameters;
using dk;
using et;
using fy;
using kr;
using Manifests3;
using ml;
using nb;
using PathUtilities;
using pe;
using Providers4;
using ps;
using qk;
using SettingsBase;

namespace PackageProviders
{
    internal class ZipPackageProvider : SettingsBaseType
    {
        public const string PackageTypeName = "package";

        /// <summary>
        /// True only on the provider built by Open, which is the root. It decides who disposes the
        /// package, is what IsVirtual reports, makes children be named Child1, Child2 and so on,
        /// and lets Add create the manifest's top element.
        /// </summary>
        private bool _initializedWithInvalidPath = false;
        /// <summary>
        /// Shared by reference with every child provider; only the root disposes it.
        /// </summary>
        private DeploymentPackage _zipPackage;
        private PathNode _parsedRootNode;
        /// <summary>
        /// Holds a deferred failure: a package that would not load, or a stored entry with no
        /// stream. GetAttributes throws it, and a successful Add clears it.
        /// </summary>
        private Exception _zipInitializationException;
        /// <summary>
        /// The stored path as the manifest names it. It is set only on the top provider of a stored
        /// tree; nested entry providers have null.
        /// </summary>
        private string _path;
        private SettingsElement _objMap;
        /// <summary>
        /// Filled by the first GetChildProviders call and returned unchanged afterwards.
        /// </summary>
        private System.Collections.Generic.List<ProviderBase> _children;
        private string _entryName;
        /// <summary>
        /// The path used to name nested elements, extended one level per element below a non-root,
        /// non-manifest provider.
        /// </summary>
        private string _basePath;

        /// <summary>
        /// Opens a package file by path. The path must not be blank, must not end in a backslash
        /// once trimmed, and must have a .zip extension in any letter case. Each failure throws a
        /// DeploymentException naming the path before anything is opened.
        /// </summary>
        public ZipPackageProvider(ProviderInfo info, DeploymentContext context, string path) : base(info, context)
        {
            if (DirectoryAccess.IsBlank(path) || path.Trim().EndsWith("\\", StringComparison.Ordinal))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.PackageMustBeFileName, new object[] { path });
            }

            if (!PathHelper.GetExtension(path).Equals(".zip", StringComparison.OrdinalIgnoreCase))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.PackageMustBeZipFile, new object[] { path });
            }

            Open(new DeploymentPackage(path, Context.ServerName));
        }

        /// <summary>
        /// A package kept in another form than a zip file (an archive folder), read and written as
        /// a package file is.
        /// </summary>
        protected ZipPackageProvider(ProviderInfo info, DeploymentContext context, DeploymentPackage package) : base(info, context)
        {
            Open(package);
        }

        /// <summary>
        /// Marks this provider as the owning root before loading, so Dispose releases the package
        /// even when loading fails. Any exception from Load2 or from reading the manifest is stored
        /// and _objMap stays null. The provider is still built, and Add can later give it a
        /// manifest.
        /// </summary>
        private void Open(DeploymentPackage package)
        {
            _zipPackage = package;
            _initializedWithInvalidPath = true;
            try
            {
                _zipPackage.Load2();

                _objMap = new SettingsElement(_zipPackage.Manifest.DocumentElement, _zipPackage.Options, _zipPackage.ContentTypes);
            }
            catch (Exception e)
            {
                _zipInitializationException = e;
            }
        }

        /// <summary>
        /// Builds an entry provider for a stored file or folder. When the node has no stream and
        /// the package does not use the legacy layout, a ZipStreamNotFound error naming entryPath
        /// and the package path is stored rather than thrown.
        /// </summary>
        public ZipPackageProvider(ProviderInfo info,
            DeploymentContext context,
            DeploymentPackage package, PathNode packageEntry, string entryPath, SettingsElement parent)
            : base(info, context)
        {
            _zipPackage = package;
            _parsedRootNode = packageEntry;
            _path = entryPath;
            _objMap = parent;

            if (_parsedRootNode.ManifestItem == null && !_zipPackage.UsesLegacyLayout)
            {
                _zipInitializationException = new Microsoft.Web.Deployment.DeploymentException(
                    StringResources.ZipStreamNotFound, new object[] { entryPath, package.PackagePath });
            }
        }

        public ZipPackageProvider(ProviderInfo info, DeploymentContext context,
            DeploymentPackage package, SettingsElement map)
            : base(info, context)
        {
            _zipPackage = package;
            _objMap = map;
        }

        /// <summary>
        /// Only the owning root disposes the shared package. The finally block makes sure base
        /// disposal runs even if that call throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && _initializedWithInvalidPath)
                {
                    _zipPackage.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        public override XPathNavigator Navigator
        {
            get { return _zipPackage.SystemInfo; }
        }

        public override AccessControlList Definition
        {
            get { return _zipPackage.Parameters; }
        }

        /// <summary>
        /// An entry reports its node's Source (filePath or dirPath, as tested elsewhere here), and
        /// an element reports its element name. A provider with neither, such as a root whose
        /// manifest failed to load, reports package.
        /// </summary>
        public override string ProviderName
        {
            get
            {
                if (_parsedRootNode != null)
                {
                    return _parsedRootNode.Source;
                }
                else if (_objMap != null)
                {
                    return _objMap.ElementName;
                }
                return ZipPackageProvider.PackageTypeName;
            }
        }

        /// <summary>
        /// The package itself takes any source: it stores whatever objects it is given.
        /// </summary>
        public override bool IsVirtual
        {
            get { return _initializedWithInvalidPath; }
        }

        /// <summary>
        /// The name of an object directly under the package: "Child" and its place in the
        /// manifest ("Child1", "Child2" ...), as the registry names the entries of the manifest it
        /// wraps a provider in, so that a package synced back out matches its destination; so are
        /// the entries of a declared provider (a manifest of the settings file) or of a provider
        /// built from a fixed manifest (webServer) it holds. Below
        /// such an object, the path of a stored file or folder under it, joined with backslashes
        /// as a folder's files are ("web.config", "sub\\b.txt"), or of a stored registry key, as
        /// PackageEntry names it; other objects have none.
        /// </summary>
        public override string Path
        {
            get { return _entryName; }
        }

        /// <summary>
        /// The objects stored under this one: the entries under a folder entry of the zip, or the
        /// objects the manifest holds under this element, each read through a package provider.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<ProviderBase> GetChildProviders()
        {
            if (_children == null)
            {
                _children = new System.Collections.Generic.List<ProviderBase>();
                // Entry providers list every child node, and CreateEntryProvider gives each one
                // its name.
                if (_parsedRootNode != null)
                {
                    foreach (PathNode child in _parsedRootNode.Children.Values)
                    {
                        _children.Add(CreateEntryProvider(child));
                    }
                }
                else if (_objMap != null)
                {
                    foreach (SettingsElement childMap in _objMap.Children)
                    {
                        string providerName;
                        string entryPath;
                        ProviderBase child;
                        // TryGetProviderName marks a child that stands for a stored path. Its
                        // entryPath, converted by ToEntryPath, locates the matching node under the
                        // package's root item.
                        if (childMap.TryGetProviderName(out providerName, out entryPath))
                        {
                            PathNode entry = _zipPackage.RootItem.FindNode(_zipPackage.ToEntryPath(entryPath));
                            child = CreatePathProvider(childMap.ProviderOptions, childMap, entry, entryPath, childMap.LinkName);
                            // A stored folder below another object is the root of its own tree, as
                            // the folder it was read from is.
                            ((ZipPackageProvider)child)._entryName = string.Empty;
                        }
                        else
                        {
                            child = CreateElementProvider(childMap.ProviderOptions, childMap, childMap.LinkName);
                        }
                        // Example: under the root, the third child becomes Child3, because two
                        // children were added before it. Elsewhere, only children without an
                        // entryPath get a name from PackageEntry.GetChildPath, and that name is
                        // also kept as their _basePath so their own children extend it. The casts
                        // rely on ApplyFilter returning a ZipPackageProvider.
                        if (_initializedWithInvalidPath || ks.XmlConfigProvider.IsManifest(Info))
                        {
                            ((ZipPackageProvider)child)._entryName = "Child" + (_children.Count + 1);
                        }
                        else if (entryPath == null)
                        {
                            ((ZipPackageProvider)child)._entryName = ((ZipPackageProvider)child)._basePath = Packages2.PackageEntry.GetChildPath(_basePath, childMap.ElementName, childMap.KeyAttribute);
                        }
                        _children.Add(child);
                    }
                }
            }
            return _children;
        }

        public override ObjectResolver GetObjectResolver()
        {
            // A resolver registered in the package's content types for this provider name wins;
            // without one, the base resolver is used.
            ObjectResolver resolver = _zipPackage.ContentTypes.GetChildResolver(ProviderName);
            if (resolver == null)
            {
                return base.GetObjectResolver();
            }
            return resolver;
        }

        /// <summary>
        /// An entry's key is path: its manifest path when it heads a stored tree, or the node's own
        /// name otherwise, for example b.txt inside a stored folder. An element returns its
        /// element's key attribute, and a provider with neither returns null.
        /// </summary>
        public override AttributeData CreateKeyAttributeData()
        {
            if (_parsedRootNode != null)
            {
                if (_path != null)
                {
                    return new AttributeData("path", _path, AttributeKind.Key);
                }
                else
                {
                    return new AttributeData("path", _parsedRootNode.Name, AttributeKind.Key);
                }
            }
            else if (_objMap != null)
            {
                return _objMap.KeyAttribute;
            }
            return null;
        }

        /// <summary>
        /// Stored files allow the same kind, and elements use the manifest's flags. Stored folders,
        /// and a root without a manifest, have none.
        /// </summary>
        public override AccessFlags EntryFlags
        {
            get
            {
                if (_parsedRootNode != null && _parsedRootNode.Source == "filePath")
                {
                    return AccessFlags.AllowSameKind;
                }
                else if (_objMap != null)
                {
                    return _objMap.ObjectFlags;
                }
                return AccessFlags.None;
            }
        }

        /// <summary>
        /// A file stored in the package may have its content rewritten by the parameter entries
        /// that name it, as a file on disk may.
        /// </summary>
        public override bool IsParameterizable
        {
            get { return _parsedRootNode != null && _parsedRootNode.Source == "filePath"; }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override bool IsRequired
        {
            get { return false; }
        }

        /// <summary>
        /// A stored entry opens its own data stream. Otherwise the element's StreamRelativePath is
        /// looked up with its backslashes turned into the forward slashes that zip entry names use,
        /// so bin\\a.dll becomes bin/a.dll. A missing node or stream throws ZipStreamNotFound.
        /// </summary>
        public override Stream GetStream()
        {
            if (_parsedRootNode != null && _parsedRootNode.ManifestItem != null)
            {
                return _parsedRootNode.ManifestItem.OpenDataStream();
            }

            string entryPath = _objMap.StreamRelativePath;
            entryPath = entryPath.Replace('\\', '/');
            PathNode entry = _zipPackage.RootItem.FindNode(entryPath);
            if (entry != null && entry.ManifestItem != null)
            {
                return entry.ManifestItem.OpenDataStream();
            }
            throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ZipStreamNotFound, new object[] { entryPath, _zipPackage.PackagePath });
        }

        public override void GetAttributes(AttributeWriter attributes)
        {
            // A stored load error is raised first, wrapped in ErrorLoadingZipPackage. Folders
            // report a security descriptor, an empty parentSecurityDescriptors marked IfPresent,
            // and file attributes. Files also report size, as a long taken from the uncompressed
            // size, and last write time. Elements copy every attribute of their manifest element.
            if (_zipInitializationException != null)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(_zipInitializationException, StringResources.ErrorLoadingZipPackage, new object[] { _zipPackage.PackagePath });
            }

            if (_parsedRootNode != null)
            {
                if (_parsedRootNode.Source == "dirPath")
                {
                    attributes.Add(new AttributeData("securityDescriptor", _parsedRootNode.Digest));
                    attributes.Add(new AttributeData("parentSecurityDescriptors", string.Empty, AttributeKind.IfPresent));
                    attributes.Add(new AttributeData("attributes", new AttributeValue(_parsedRootNode.Attributes)));
                }
                else
                {
                    attributes.Add(new AttributeData("size", (long)_parsedRootNode.ManifestItem.UncompressedSize));
                    attributes.Add(new AttributeData("attributes", new AttributeValue(_parsedRootNode.Attributes)));
                    attributes.Add(new AttributeData("lastWriteTime", _parsedRootNode.ManifestItem.GetLastWriteTime()));
                    attributes.Add(new AttributeData("securityDescriptor", _parsedRootNode.Digest));
                }
            }
            else if (_objMap != null)
            {
                foreach (AttributeData a in _objMap.Attributes)
                {
                    attributes.Add(a);
                }
            }
        }

        public override void UpdateDeclaredParameters(AccessControlList declaredParameters)
        {
            // The package is added to the context's ConnectionState the first time anything writes
            // to it. Setting IsReadOnly to true afterwards is what stops later writes from adding
            // it again, and Add, Update, AddChild and DeleteEntry begin with the same guard. The
            // parameter list is then replaced with copies of the declared parameters.
            if (!_zipPackage.IsReadOnly)
            {
                Context.ConnectionState.Add(_zipPackage);
                _zipPackage.IsReadOnly = true;
            }

            _zipPackage.Parameters.Clear();

            foreach (SyncParameter declaredParameter in declaredParameters)
            {
                _zipPackage.Parameters.Add(new SyncParameter(declaredParameter));
            }
        }

        public override void Add(SyncItem childNode, bool isPathUniquenessSufficient)
        {
            // When isPathUniquenessSufficient is true, the package is not registered and no stream
            // is written. The root and element branches still update the manifest.
            if (!_zipPackage.IsReadOnly && !isPathUniquenessSufficient)
            {
                Context.ConnectionState.Add(_zipPackage);
                _zipPackage.IsReadOnly = true;
            }

            if (_initializedWithInvalidPath)
            {
                // The root builds the manifest's top element, named after the incoming item, and
                // rebuilds _objMap over it. An XmlDocument holds a single root element, so this
                // step expects a manifest that has none yet.
                XmlElement newNode = _zipPackage.Manifest.CreateElement(childNode.Name);
                _zipPackage.Manifest.AppendChild(newNode);

                _objMap = new SettingsElement(_zipPackage.Manifest.DocumentElement, _zipPackage.Options, _zipPackage.ContentTypes);
                _objMap.WriteSettings(childNode);
            }
            else if (_parsedRootNode != null)
            {
                // A stored entry that already holds data refuses a full write with
                // EntryAlreadyExists.
                if (_parsedRootNode.ManifestItem != null && !isPathUniquenessSufficient)
                {
                    throw ZipErrors.Create(_parsedRootNode.ManifestItem.EntryName, "EntryAlreadyExists");
                }
                else if (!isPathUniquenessSufficient)
                {
                    ZipArchive.ZipEntryRecord content = new ZipArchive.ZipEntryRecord(_parsedRootNode.FullPath, childNode, _zipPackage);
                    _parsedRootNode.ManifestItem = content;
                }
            }
            else if (_objMap != null)
            {
                _objMap.WriteSettings(childNode);
            }
            else
            {
                throw ZipErrors.Create(_zipPackage.PackagePath, "CorruptZipPackage");
            }

            // Every branch that gets this far feeds the item to the package's system info and
            // resolvers and clears any stored load error, so GetAttributes stops throwing.
            _zipPackage.LoadSystemInfo(childNode);
            _zipPackage.ContentTypes.UpdateResolver(childNode);
            _zipInitializationException = null;
        }

        public override void Delete(bool isPathUniquenessSufficient)
        {
            if (isPathUniquenessSufficient)
            {
                return;
            }

            DeleteEntry(true);
        }

        /// <summary>
        /// With deleteStream set, an entry keeps its node but loses its data. An element removes
        /// the stored file node keyed by its StreamRelativePath from the root's children, then
        /// detaches itself from its parent element. A provider with neither a node nor an element
        /// is treated as a corrupt package.
        /// </summary>
        internal void DeleteEntry(bool deleteStream)
        {
            if (!_zipPackage.IsReadOnly)
            {
                Context.ConnectionState.Add(_zipPackage);
                _zipPackage.IsReadOnly = true;
            }

            if (_parsedRootNode == null && _objMap == null)
            {
                throw ZipErrors.Create(_zipPackage.PackagePath, "CorruptZipPackage");
            }

            if (_parsedRootNode != null && deleteStream)
            {
                _parsedRootNode.ManifestItem = null;
            }

            if (_objMap != null)
            {
                string filepath = _objMap.StreamRelativePath;

                if (!string.IsNullOrEmpty(filepath))
                {
                    _zipPackage.RootItem.Children.Remove(filepath);
                }
                _objMap.RemoveFromParent();
            }
        }

        public override void Update(SyncItem childNode, bool isPathUniquenessSufficient)
        {
            if (!_zipPackage.IsReadOnly && !isPathUniquenessSufficient)
            {
                Context.ConnectionState.Add(_zipPackage);
                _zipPackage.IsReadOnly = true;
            }

            _zipPackage.LoadSystemInfo(childNode);
            _zipPackage.ContentTypes.UpdateResolver(childNode);

            if (_parsedRootNode != null)
            {
                if (isPathUniquenessSufficient)
                {
                    return;
                }
                else
                {
                    // The new record keeps the existing entry name, or uses the node's full path
                    // when the entry holds no data yet.
                    string entryName = _parsedRootNode.ManifestItem != null ? _parsedRootNode.ManifestItem.EntryName : _parsedRootNode.FullPath;
                    ZipArchive.ZipEntryRecord content = new ZipArchive.ZipEntryRecord(entryName, childNode, _zipPackage);
                    _parsedRootNode.ManifestItem = content;
                }
            }

            else if (_objMap != null)
            {
                if (_objMap.ElementName != childNode.Name)
                {
                    _objMap.RenameElement(childNode.Name);
                }
                // The old stream path is read before WriteSettings, which may change it. That lets
                // the old node be removed here, and for a file on a full write, a fresh filePath
                // node and record are created at the new path.
                string filepath = _objMap.StreamRelativePath;

                if (!string.IsNullOrEmpty(filepath))
                {
                    _zipPackage.RootItem.Children.Remove(filepath);
                }
                _objMap.WriteSettings(childNode);

                if (childNode.IsFile && !isPathUniquenessSufficient)
                {
                    filepath = _objMap.StreamRelativePath;
                    PathNode newNode = _zipPackage.RootItem.EnsureNode(filepath, "filePath", true);
                    ZipArchive.ZipEntryRecord newEntry = new ZipArchive.ZipEntryRecord(filepath, childNode, _zipPackage);
                    newNode.ManifestItem = newEntry;
                }

            }
            else
            {
                throw ZipErrors.Create(_zipPackage.PackagePath, "CorruptZipPackage");
            }
        }

        public override ProviderBase AddChild(SyncItem childNode, int depth, bool isPathUniquenessSufficient)
        {
            if (!_zipPackage.IsReadOnly && !isPathUniquenessSufficient)
            {
                Context.ConnectionState.Add(_zipPackage);
                _zipPackage.IsReadOnly = true;
            }

            _zipPackage.LoadSystemInfo(childNode);
            _zipPackage.ContentTypes.UpdateResolver(childNode);

            // Under an entry, the child's path attribute becomes a node of the kind the item
            // names, placed below this node. Under an element, a dirPath or filePath item with a
            // path is recorded as a provider child and gets a node under the package root. Any
            // other item becomes an element inserted at the given depth and is written at once
            // through Update.
            if (_parsedRootNode != null)
            {
                string filepath = childNode.Attributes["path"].GetValue<string>();
                PathNode childEntry = _parsedRootNode.EnsureNode(filepath, childNode.Name, false);
                return CreateEntryProvider(childEntry);
            }
            else if (_objMap != null)
            {
                ProviderBase updateSource = null;
                ConfigAttribute kav;
                SettingsElement childMap = null;
                if ((childNode.Name == "dirPath" || childNode.Name == "filePath")
                    && childNode.Attributes.TryGetValue("path", out kav))
                {
                    string childPath = _zipPackage.ToEntryPath(kav.GetValue<string>());
                    childMap = _objMap.AddProviderChild(childNode.Name, kav.GetValue<string>(), depth, childNode.LinkName);
                    PathNode newNode = _zipPackage.RootItem.EnsureNode(childPath, childNode.Name, false);
                    updateSource = CreatePathProvider(childMap.ProviderOptions, childMap, newNode, kav.GetValue<string>(), childNode.LinkName);
                }
                else
                {
                    childMap = _objMap.InsertChild(childNode.Name, depth);
                    updateSource = CreateElementProvider(childMap.ProviderOptions, childMap, childNode.LinkName);
                    updateSource.Update(childNode, isPathUniquenessSufficient);
                }

                return updateSource;
            }
            else
            {
                throw ZipErrors.Create(_zipPackage.PackagePath, "CorruptZipPackage");
            }
        }

        private ProviderBase CreatePathProvider(ProviderInfo info, SettingsElement map, PathNode entry, string entryPath, string filter)
        {
            return ApplyFilter(new ZipPackageProvider(info, Context, _zipPackage, entry, entryPath, map), filter);
        }

        /// <summary>
        /// The object of a file or folder stored below this one, with its path below the synced
        /// folder.
        /// </summary>
        private ZipPackageProvider CreateEntryProvider(PathNode entry)
        {
            // Entry providers built here carry no provider info and no element. Their name starts
            // fresh below a provider that has _path and otherwise extends the parent's name.
            ZipPackageProvider provider = new ZipPackageProvider(null, Context, _zipPackage, entry, null, null);
            provider._entryName = _path != null ? entry.Name : _entryName + "\\" + entry.Name;
            return provider;
        }

        private ProviderBase CreateElementProvider(ProviderInfo info, SettingsElement map, string filter)
        {
            return ApplyFilter(new ZipPackageProvider(info, Context, _zipPackage, map), filter);
        }

        internal void SetArchivePath(string path)
        {
            // Extracts the whole package to the given path; a provider without a package does
            // nothing.
            if (_zipPackage != null)
            {
                _zipPackage.ExtractTo(path);
            }
        }

        public bool IsDirty
        {
            get
            {
                if (_zipPackage != null)
                {
                    return _zipPackage.UsesLegacyLayout;
                }
                return false;
            }
        }

        /// <summary>
        /// The package's archive size, or 0 when there is no package.
        /// </summary>
        public uint ArchiveSize
        {
            get
            {
                if (_zipPackage != null)
                {
                    return _zipPackage.GetArchiveSize();
                }
                return 0u;
            }
        }

        public string EntryPath
        {
            get { return _path; }
        }
    }
}
