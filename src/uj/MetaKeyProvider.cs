using System;
using System.Collections.Generic;
using System.Xml.XPath;
using App.Attributes;
using Deployment.Resources;
using Deployment.Session;
using Providers4;

namespace uj
{
    /// <summary>
    /// A key of the IIS 6 metabase as a synced object (metaKey), matched by its key attribute
    /// "path": the full key path for the object a sync starts from and the key's name below its
    /// parent for a sub-key (its full path is its ProviderPath); its children are its properties (metaProperty) and its sub-keys. A read-only key
    /// refuses every change. The metabase is reached through Metabase.MetabaseStore, one per
    /// context.
    /// </summary>
    internal class MetaKeyProvider : acp.ProviderBase
    {
        private const string StoreValueName = "Metabase.MetabaseStore";
        private const uint ServerCommentId = 1015u;

        private readonly string _keyPath;
        private readonly string _keyName;
        private readonly bool _readOnly;

        public MetaKeyProvider(DeploymentContext context, ProviderInfo info, string keyPath, bool readOnly)
            : this(context, info, ResolvePath(keyPath, context, info), null, readOnly)
        {
        }

        private MetaKeyProvider(DeploymentContext context, ProviderInfo info, string keyPath, string keyName, bool readOnly)
            : base(info, context)
        {
            _keyPath = Metabase.MetabaseStore.Normalize(keyPath);
            _keyName = keyName;
            _readOnly = readOnly;
        }

        public override string ProviderName
        {
            get { return "metaKey"; }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            return new nb.AttributeData("path", _keyName ?? _keyPath);
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            Load();
        }

        public override dk.ObjectResolver GetObjectResolver()
        {
            return new Deployment.Paths.AbsolutePathProvider();
        }

        /// <summary>
        /// The key's properties (with the inherited ones for the key a sync starts from, when
        /// MetadataGetInherited is set), then its sub-keys.
        /// </summary>
        public override IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            bool inherited = _keyName == null && Info != null && Info.Target.GetSettingValue<bool>("MetadataGetInherited", false);
            foreach (SyncAttribute property in GetAttributes(inherited))
            {
                yield return new MetaPropertyProvider(this, property);
            }
            foreach (string name in Store.GetSubKeyNames(_keyPath))
            {
                yield return new MetaKeyProvider(Context, Info, _keyPath + "/" + name, name, _readOnly);
            }
        }

        /// <summary>
        /// The key's full path.
        /// </summary>
        public string KeyPath
        {
            get { return _keyPath; }
        }

        public bool Exists()
        {
            return Store.KeyExists(_keyPath);
        }

        public void Save()
        {
            Store.Save();
        }

        /// <summary>
        /// Reads the key; a key the metabase does not hold is an error.
        /// </summary>
        public void Load()
        {
            if (!Store.KeyExists(_keyPath))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.MetabaseKeyNotFound, _keyPath);
            }
        }

        /// <summary>
        /// The properties set on the key and, when inherited is true, those of its parent keys
        /// that carry the Inherit flag and are not set below them.
        /// </summary>
        public IEnumerable<SyncAttribute> GetAttributes(bool inherited)
        {
            List<SyncAttribute> properties = new List<SyncAttribute>();
            string path = _keyPath;
            while (true)
            {
                foreach (XPathNavigator navigator in Store.GetProperties(path))
                {
                    SyncAttribute property = new SyncAttribute(navigator);
                    bool own = path == _keyPath;
                    if ((own || (property.Attributes & Permissions2.PermissionFlags.Inherit) != 0) && !properties.Exists(p => p.PropertyId == property.PropertyId))
                    {
                        properties.Add(property);
                    }
                }
                int slash = path.LastIndexOf('/');
                if (!inherited || slash <= 0)
                {
                    return properties;
                }
                path = path.Substring(0, slash);
            }
        }

        public override void Add(fy.SyncItem source, bool whatIf)
        {
            CheckWritable();
            if (!whatIf)
            {
                Store.CreateKey(_keyPath);
                Store.Save();
            }
        }

        public override acp.ProviderBase AddChild(fy.SyncItem source, int position, bool whatIf)
        {
            CheckWritable();
            if (source.Name == ProviderName)
            {
                string name = source.KeyAttribute.GetValue<string>();
                name = name.Substring(name.LastIndexOf('/') + 1);
                return new MetaKeyProvider(Context, Info, _keyPath + "/" + name, name, _readOnly);
            }
            if (source.Name == MetaPropertyProvider.MetaPropertyName)
            {
                return new MetaPropertyProvider(this, new SyncAttribute(source));
            }
            return base.AddChild(source, position, whatIf);
        }

        public override void Delete(bool whatIf)
        {
            CheckWritable();
            if (!whatIf)
            {
                Store.DeleteKey(_keyPath);
                Store.Save();
            }
        }

        internal void WriteProperty(SyncAttribute property, bool whatIf)
        {
            CheckWritable();
            if (!whatIf)
            {
                Store.SetProperty(_keyPath, property.PropertyId, property.UserType, (uint)property.Attributes, (uint)property.DataType, property.SerializeValue());
                Store.Save();
            }
        }

        internal void DeleteProperty(uint propertyId, bool whatIf)
        {
            CheckWritable();
            if (!whatIf)
            {
                Store.DeleteProperty(_keyPath, propertyId);
                Store.Save();
            }
        }

        private void CheckWritable()
        {
            if (_readOnly)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.CommitChangesNotSupported, _keyPath);
            }
        }

        private Metabase.MetabaseStore Store
        {
            get { return GetStore(Context); }
        }

        private static Metabase.MetabaseStore GetStore(DeploymentContext context)
        {
            Metabase.MetabaseStore store = (Metabase.MetabaseStore)context.GetValue(StoreValueName);
            if (store == null)
            {
                store = new Metabase.MetabaseStore();
                context.SetValue(StoreValueName, store);
            }
            return store;
        }

        /// <summary>
        /// A path that does not start at LM is a site name with an optional path below it:
        /// "Default Web Site/app" is /LM/W3SVC/&lt;id&gt;/ROOT/app for the site whose ServerComment
        /// is "Default Web Site". Any other path is taken as it is.
        /// </summary>
        private static string ResolvePath(string keyPath, DeploymentContext context, ProviderInfo info)
        {
            string resolvedPath;
            return TryResolveSitePath(keyPath, context, info, out resolvedPath) ? resolvedPath : keyPath;
        }

        internal static bool TryResolveSitePath(string sitePath, DeploymentContext context, ProviderInfo info, out string resolvedPath)
        {
            resolvedPath = null;
            string trimmed = (sitePath ?? string.Empty).Trim('/');
            if (trimmed.Length == 0 || trimmed.StartsWith("LM", StringComparison.OrdinalIgnoreCase) && (trimmed.Length == 2 || trimmed[2] == '/'))
            {
                return false;
            }
            int slash = trimmed.IndexOf('/');
            string siteName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
            Metabase.MetabaseStore store = GetStore(context);
            foreach (string id in store.GetSubKeyNames("/LM/W3SVC"))
            {
                foreach (XPathNavigator navigator in store.GetProperties("/LM/W3SVC/" + id))
                {
                    SyncAttribute property = new SyncAttribute(navigator);
                    if (property.PropertyId == ServerCommentId && siteName.Equals(property.Value as string, StringComparison.OrdinalIgnoreCase))
                    {
                        resolvedPath = "/LM/W3SVC/" + id + "/ROOT" + (slash < 0 ? string.Empty : trimmed.Substring(slash));
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
