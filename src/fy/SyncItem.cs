using System;
using System.Collections.Generic;
using System.IO;
using Access;
using Deployment.Session;
using ml;
using Sequences;
using SyncEngine;

namespace fy
{
    /// <summary>
    /// One object of a sync (a folder, a file, a registry key ...) as its provider reports it: its
    /// kind, key, attributes, content and children. Reading the provider happens once, when the
    /// item is made; an error met then is kept in Error and the item counts as not existing.
    /// </summary>
    public class SyncItem : IDisposable
    {
        private readonly acp.ProviderBase _provider;
        private readonly SyncItem _parent;
        private ConfigAttribute _keyAttribute;
        private AttributeCollection _attributes;
        private Exception _error;
        private bool _succeeded = true;
        private Dictionary<string, object> _cache;
        private qk.AccessControlList _parameters;
        private bool _ownsProvider;

        private SyncItem(acp.ProviderBase provider, SyncItem parent)
        {
            _provider = provider;
            _parent = parent;
        }

        /// <summary>
        /// Makes the item of a provider and reads it. A provider that cannot even name its key
        /// leaves the item not succeeded; any other error leaves it not existing.
        /// </summary>
        public static SyncItem Create(acp.ProviderBase provider, SyncItem parent)
        {
            SyncItem item = new SyncItem(provider, parent);
            item.Read();
            return item;
        }

        /// <summary>
        /// Makes the item of a provider with no parent; isRoot is true for the object a sync
        /// starts from.
        /// </summary>
        public static SyncItem Create(acp.ProviderBase provider, bool isRoot)
        {
            SyncItem item = Create(provider, (SyncItem)null);
            item._ownsProvider = isRoot;
            return item;
        }

        public static SyncItem Create(acp.ProviderBase provider)
        {
            return Create(provider, (SyncItem)null);
        }

        public static SyncItem FromProvider(acp.ProviderBase provider)
        {
            return Create(provider, (SyncItem)null);
        }

        private void Read()
        {
            _error = null;
            _succeeded = true;
            try
            {
                nb.AttributeData key = _provider.CreateKeyAttributeData();
                _keyAttribute = key;
            }
            catch (Exception e)
            {
                _succeeded = false;
                _error = e;
                _attributes = new AttributeCollection(new ConfigAttribute[0]);
                return;
            }

            aab.AttributeWriter writer = new aab.AttributeWriter();
            try
            {
                if (_keyAttribute != null)
                {
                    writer.Add((nb.AttributeData)_keyAttribute);
                }
                _provider.GetAttributes(writer);
                _error = writer.Error;
            }
            catch (Exception e)
            {
                _error = e;
            }
            _attributes = new AttributeCollection(writer.Attributes);
        }

        public acp.ProviderBase Provider
        {
            get { return _provider; }
        }

        public SyncItem Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// The provider settings the object was made from, or null for an object its parent made.
        /// </summary>
        public Providers4.ProviderInfo ProviderInfo
        {
            get { return _provider.Info; }
        }

        /// <summary>
        /// The kind of the object, such as dirPath or filePath.
        /// </summary>
        public string Name
        {
            get { return _provider.ProviderName; }
        }

        public DeploymentContext Context
        {
            get { return _provider.Context; }
        }

        public ConfigAttribute KeyAttribute
        {
            get { return _keyAttribute; }
        }

        public AttributeCollection Attributes
        {
            get { return _attributes; }
        }

        /// <summary>
        /// The path of the object below the root of its sync (empty for the root; for the entries
        /// of a manifest, the entry's name), or null where the object is matched by its key alone.
        /// </summary>
        public string Path
        {
            get { return _parent != null && _parent.Provider is ks.XmlConfigProvider ? ((ks.XmlConfigProvider)_parent.Provider).GetEntryPath(_provider) : _provider.Path; }
        }

        /// <summary>
        /// The full path of the object in its store, as its object type resolves it, or its key.
        /// </summary>
        public string ProviderPath
        {
            get
            {
                dk.ObjectResolver resolver = _provider.GetObjectResolver();
                if (resolver != null)
                {
                    return resolver.GetAbsolutePath(this);
                }
                return _keyAttribute == null ? null : _keyAttribute.GetValue<string>();
            }
        }

        public string ParentProviderPath
        {
            get { return _parent == null ? null : _parent.ProviderPath; }
        }

        /// <summary>
        /// False when the provider could not be made to describe its object at all.
        /// </summary>
        public bool Succeeded
        {
            get { return _succeeded; }
        }

        public bool Exists
        {
            get { return _error == null; }
        }

        public Exception Error
        {
            get { return _error; }
        }

        /// <summary>
        /// True for the object a deleting sync removes.
        /// </summary>
        public bool IsDelete { get; internal set; }

        public bool IsVirtual
        {
            get { return _provider.IsVirtual; }
        }

        /// <summary>
        /// The package this object belongs to, or null outside a package.
        /// </summary>
        internal SettingsBase.SettingsBaseType Package
        {
            get
            {
                SettingsBase.SettingsBaseType package = _provider as SettingsBase.SettingsBaseType;
                if (package == null && _parent != null)
                {
                    return _parent.Package;
                }
                return package;
            }
        }

        public AccessFlags Flags
        {
            get { return _provider.EntryFlags; }
        }

        public bool HasStream
        {
            get { return (Flags & AccessFlags.HasStream) == AccessFlags.HasStream; }
        }

        /// <summary>
        /// True for a file, whose content is a stream of bytes.
        /// </summary>
        public bool IsFile
        {
            get { return (Flags & AccessFlags.File) == AccessFlags.File; }
        }

        public bool IsEmptyContentRoot
        {
            get { return false; }
        }

        public bool SkipChildren
        {
            get { return false; }
        }

        /// <summary>
        /// True for an object a package stream numbers as a content root, whose children the
        /// reader may already hold; no provider here marks one.
        /// </summary>
        public bool IsIndexed
        {
            get { return false; }
        }

        /// <summary>
        /// The place of the object among its siblings, for providers whose children are ordered.
        /// </summary>
        public int Position
        {
            get
            {
                if (_parent == null)
                {
                    return -1;
                }
                int position = 0;
                foreach (acp.ProviderBase sibling in _parent.Provider.GetChildProviders())
                {
                    if (ReferenceEquals(sibling, _provider))
                    {
                        return position;
                    }
                    position++;
                }
                return -1;
            }
        }

        public bool UsesChecksum
        {
            get { return false; }
        }

        /// <summary>
        /// The name of the manifest entry the object was made from, or null: no provider here
        /// carries one yet.
        /// </summary>
        public string LinkName
        {
            get { return null; }
        }

        /// <summary>
        /// Where a package keeps the content of an object that is not a file: below its kind, by
        /// its full path, or where it has none (a database's script), below its parent's place;
        /// with forward slashes only, as the package reads it back.
        /// </summary>
        public string StreamPath
        {
            get { return (Name + "/" + (ProviderPath ?? (_parent != null ? _parent.StreamPath : string.Empty))).Replace('\\', '/'); }
        }

        public Stream GetStream()
        {
            return _provider.GetStream();
        }

        /// <summary>
        /// The children of the object, then those each link extension of the sync's options that
        /// is not disabled (-enableLink:, -disableLink:, its default) links to it (outside a
        /// package, whose objects hold their linked children already), less those an
        /// enabled skip directive of the sync's options (built-in, settings file, registry) names.
        /// </summary>
        public IEnumerable<SyncItem> GetChildren()
        {
            foreach (acp.ProviderBase child in LinkedProviders(_provider.GetChildProviders()))
            {
                SyncItem item = Create(child, this);
                if (!item.Context.Manifest.ApplyDirectives(item))
                {
                    yield return item;
                }
            }
        }

        private IEnumerable<acp.ProviderBase> LinkedProviders(IEnumerable<acp.ProviderBase> children)
        {
            foreach (acp.ProviderBase child in children)
            {
                yield return child;
            }
            if (Package != null)
            {
                yield break;
            }
            foreach (SyncProviders.SyncProviderBase link in Context.ProviderList)
            {
                if (!link.DisableLink)
                {
                    foreach (acp.ProviderBase child in link.GetChildProviders(this, new up.ProviderOptions()))
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// The parameters declared for the object: its package's, or else the item's own list,
        /// empty until filled.
        /// </summary>
        public qk.AccessControlList Parameters
        {
            get { return Package != null ? Package.Definition : _parameters ?? (_parameters = new qk.AccessControlList()); }
        }

        public bool HasParameters
        {
            get { return Parameters.Count > 0; }
        }

        /// <summary>
        /// Runs the method of that name (getSystemInfo, getParameters ..., compared without case)
        /// that the registry's methods collection holds on this object and returns its result.
        /// </summary>
        public object Invoke(string methodName, params object[] args)
        {
            fn.ExtensionMethodBase method;
            if (!ip.DeploymentProviderRegistry.CreateMethodsCollection().TryGet(methodName, out method))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.MethodNotFound, methodName);
            }
            return method.Invoke(this, args);
        }

        public object GetCachedValue(string key)
        {
            object value = null;
            if (_cache != null)
            {
                _cache.TryGetValue(key, out value);
            }
            return value;
        }

        public void SetCachedValue(string key, object value)
        {
            if (_cache == null)
            {
                _cache = new Dictionary<string, object>();
            }
            _cache[key] = value;
        }

        /// <summary>
        /// A copy of this item whose attribute of the same name has the given value; the rules
        /// use it to change what is written to the destination.
        /// </summary>
        public SyncItem WithAttribute(nb.AttributeData attribute)
        {
            SyncItem copy = new SyncItem(_provider, _parent);
            copy._keyAttribute = _keyAttribute != null && _keyAttribute.Name == attribute.Name ? attribute : _keyAttribute;
            copy._attributes = new AttributeCollection(_attributes);
            copy._attributes.Set(attribute);
            copy._error = _error;
            copy._succeeded = _succeeded;
            copy._cache = _cache;
            return copy;
        }

        /// <summary>
        /// Creates this (destination) object from the source item.
        /// </summary>
        internal void AddFrom(SyncItem source, SyncContext context)
        {
            Context.Trace(new Tracing2.OperationTraceEvent(SequenceKind.AddFile, source, this));
            _provider.Add(source, context.IsPreview);
            Context.Summary.IncrementObjectsAdded();
            if (!context.IsPreview)
            {
                Read();
            }
        }

        /// <summary>
        /// Makes this (destination) object match the source item.
        /// </summary>
        internal void UpdateFrom(SyncItem source, SyncContext context)
        {
            Context.Trace(new Tracing2.OperationTraceEvent(SequenceKind.UpdateFile, source, this));
            _provider.Update(source, context.IsPreview);
            Context.Summary.IncrementObjectsUpdated();
        }

        /// <summary>
        /// Creates a child of this (destination) object from the source item and returns it, or
        /// null when the provider takes no such child. auto makes the child at the source's path:
        /// one that exists there already is updated from the source instead of added again.
        /// </summary>
        internal SyncItem AddChild(SyncItem source, int position, SyncContext context)
        {
            acp.ProviderBase childProvider = _provider.AddChild(source, position, context.IsPreview);
            if (childProvider == null)
            {
                return null;
            }
            SyncItem child = Create(childProvider, this);
            if (child.Exists && _provider is Deployment.AutoKeys.AutoKeyProvider)
            {
                child.UpdateFrom(source, context);
                return child;
            }
            Context.Trace(new Tracing2.OperationTraceEvent(SequenceKind.AddDir, source, child));
            childProvider.Add(source, context.IsPreview);
            Context.Summary.IncrementObjectsAdded();
            child.Read();
            if (context.IsPreview)
            {
                child._error = null;
            }
            return child;
        }

        internal void DeleteItem(SyncContext context)
        {
            Context.Trace(new Tracing2.OperationTraceEvent(SequenceKind.DeleteFile, this, this));
            _provider.Delete(context.IsPreview);
            Context.Summary.IncrementObjectsDeleted();
        }

        /// <summary>
        /// Deletes this object once its children are gone.
        /// </summary>
        internal void DeleteTree(SyncContext context)
        {
            DeleteItem(context);
        }

        /// <summary>
        /// Syncs the destination item from this one under the given rules and returns the changes
        /// made.
        /// </summary>
        public SyncReporting.SyncResults SyncTo(SyncItem destination, Deployment.Sync.SyncRuleSet ruleSet)
        {
            ja.NestedProviderInfo remote = destination.Provider as ja.NestedProviderInfo;
            if (remote != null)
            {
                return remote.SyncFrom(this, ruleSet);
            }
            return SyncTo(destination, ruleSet, new OffsetTables.IntLongMap(), new SerializedIndex.ObjectIndex(), null, null);
        }

        /// <summary>
        /// Syncs as the remote agent does for one pass of a client's sync (passId and sid number
        /// it in the client's log): the objects whose content the pass lacked are added to
        /// payloadTable, the content roots left empty to contentRootTable.
        /// </summary>
        internal SyncReporting.SyncResults SyncTo(SyncItem destination, Deployment.Sync.SyncRuleSet ruleSet, OffsetTables.IntLongMap payloadTable, SerializedIndex.ObjectIndex contentRootTable, int? passId, string sid)
        {
            SyncContext context = new SyncContext(ruleSet, payloadTable, contentRootTable);
            SyncReporting.SyncResults results = context.SyncObject(destination, this);
            if (!context.IsPreview)
            {
                destination.Context.ConnectionState.Commit();
            }
            return results;
        }

        /// <summary>
        /// Syncs this item to a destination of the kind at the path, made with this item as its
        /// source, and returns the changes made.
        /// </summary>
        public SyncReporting.SyncResults SyncTo(Limits.TimeoutLimit kind, string path, Deployment.Options.DeploymentOptions options, Deployment.Sync.SyncRuleSet ruleSet)
        {
            Deployment.Settings.ProviderSettings settings = new Deployment.Settings.ProviderSettings(kind);
            settings.Path = path;
            using (SyncItem destination = ip.DeploymentProviderRegistry.GetObject(new Providers4.ProviderInfo(settings), options, this))
            {
                return SyncTo(destination, ruleSet);
            }
        }

        /// <summary>
        /// The object as XML: an element named after its kind, with its attributes and its
        /// children's elements.
        /// </summary>
        public System.Xml.XPath.XPathNavigator CreateNavigator()
        {
            return new XmlNavigation.DeploymentXPathNavigator(this);
        }

        /// <summary>
        /// An object a sync starts from releases its provider (a remote agent's answer) and what
        /// its objects kept in their context (a database's connection, temporary files).
        /// </summary>
        public void Dispose()
        {
            if (_ownsProvider)
            {
                _provider.Dispose();
            }
            IDisposable context = _parent == null ? _provider.Context as kl.ExpansionContext : null;
            if (context != null)
            {
                context.Dispose();
            }
        }

        /// <summary>
        /// The time the object was last written, in UTC, as its lastWriteTime attribute gives it;
        /// DateTime.MinValue for an object that reports no such time.
        /// </summary>
        public DateTime LastWriteTimeUtc
        {
            get
            {
                ConfigAttribute attribute;
                if (_attributes.TryGetValue("lastWriteTime", out attribute))
                {
                    return attribute.GetValue<DateTime>().ToUniversalTime();
                }
                return DateTime.MinValue;
            }
        }
    }
}
