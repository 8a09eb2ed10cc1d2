using System;
using System.Collections.Generic;
using System.IO;
using Access;
using Deployment.Resources;
using Deployment.Session;
using Providers4;

namespace acp
{
    /// <summary>
    /// The object provider behind a SyncItem: it reads one object (its key, attributes, content
    /// and children) from its store and writes changes to it. Every member has a plain default,
    /// so a provider overrides only what its store supports.
    /// </summary>
    public abstract class ProviderBase : IDisposable
    {
        private ProviderInfo _info;
        private readonly DeploymentContext _context;

        protected ProviderBase(ProviderInfo info, DeploymentContext context)
        {
            _info = info;
            _context = context;
        }

        protected ProviderBase(DeploymentContext context)
            : this(null, context)
        {
        }

        public ProviderInfo Info
        {
            get { return _info; }
        }

        public DeploymentContext Context
        {
            get { return _context; }
        }

        /// <summary>
        /// The name of the object kind, such as dirPath or filePath.
        /// </summary>
        public abstract string ProviderName { get; }

        /// <summary>
        /// The object's path relative to the root of its sync, or null where the object is
        /// matched by its key alone.
        /// </summary>
        public virtual string Path
        {
            get { return null; }
        }

        /// <summary>
        /// A virtual object (a manifest, auto) stands for whatever it is synced with.
        /// </summary>
        public virtual bool IsVirtual
        {
            get { return false; }
        }

        public virtual bool SupportsOrderedChildren
        {
            get { return false; }
        }

        public virtual bool IsParameterizable
        {
            get { return false; }
        }

        /// <summary>
        /// A digest of the object's content, compared when checksums are used; null when the
        /// object has no content.
        /// </summary>
        public virtual string ContentHash
        {
            get
            {
                if ((EntryFlags & AccessFlags.HasStream) == 0)
                {
                    return null;
                }
                using (Stream stream = GetStream())
                using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
                {
                    return Convert.ToBase64String(sha.ComputeHash(stream));
                }
            }
        }

        public virtual AccessFlags EntryFlags
        {
            get { return AccessFlags.None; }
        }

        public virtual nb.AttributeData CreateKeyAttributeData()
        {
            return null;
        }

        public virtual void GetAttributes(aab.AttributeWriter writer)
        {
        }

        public virtual IEnumerable<ProviderBase> GetChildProviders()
        {
            return new ProviderBase[0];
        }

        public virtual dk.ObjectResolver GetObjectResolver()
        {
            return null;
        }

        public virtual Stream GetStream()
        {
            throw new Microsoft.Web.Deployment.DeploymentException(StringResources.CannotGetStreamNoStream, ProviderName);
        }

        /// <summary>
        /// Called on the destination before its object and its children are synced from the
        /// source.
        /// </summary>
        public virtual void PreSync(fy.SyncItem source, bool whatIf)
        {
        }

        /// <summary>
        /// Creates this provider's object from the source item.
        /// </summary>
        public virtual void Add(fy.SyncItem source, bool whatIf)
        {
        }

        /// <summary>
        /// Makes this provider's existing object match the source item.
        /// </summary>
        public virtual void Update(fy.SyncItem source, bool whatIf)
        {
            Add(source, whatIf);
        }

        public virtual void Delete(bool whatIf)
        {
        }

        /// <summary>
        /// Creates a child object from the source item at the given position (-1: anywhere) and
        /// returns the provider of the new child.
        /// </summary>
        public virtual ProviderBase AddChild(fy.SyncItem source, int position, bool whatIf)
        {
            throw new Microsoft.Web.Deployment.DeploymentException(StringResources.AddChildNotSupported, ProviderName, source.Name);
        }

        public virtual string GetAddMessage(string path)
        {
            return an.StringFormatter.Format(StringResources.AddChildObjectMessage, ProviderName, path);
        }

        public virtual string GetAddChildMessage(string parentName, string name)
        {
            return an.StringFormatter.Format(StringResources.AddChildObjectMessage, parentName, name);
        }

        public virtual string GetUpdateMessage(string path)
        {
            return an.StringFormatter.Format(StringResources.UpdateObjectMessage, ProviderName, path);
        }

        public virtual string GetDeleteMessage(string path)
        {
            return an.StringFormatter.Format(StringResources.DeleteObjectMessage, ProviderName, path);
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// The length of the object's content as a rule measured it (the Parameterization rule
        /// stores the lengths of web.config files after encryption); 0 until set.
        /// </summary>
        public virtual long Size { get; set; }

        /// <summary>
        /// Releases what the provider holds; disposing is false when called from a finalizer.
        /// Providers that hold streams or child providers override it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Sets the provider settings the object was made from, for a provider that learns them
        /// only after it is made (a package entry reads them from the package).
        /// </summary>
        protected void SetInfo(ProviderInfo info)
        {
            _info = info;
        }

        /// <summary>
        /// True when the object has content to copy (by default: its entry flags say HasStream).
        /// </summary>
        /// <summary>
        /// The provider a child object is read through, given the link extension it came from.
        /// Objects are not told apart by link here (fy.SyncItem.LinkName is null), so the provider
        /// is taken as it is.
        /// </summary>
        protected ProviderBase ApplyFilter(ProviderBase provider, string linkName)
        {
            return provider;
        }

        public virtual bool HasContent
        {
            get { return (EntryFlags & AccessFlags.HasStream) == AccessFlags.HasStream; }
        }
    }
}
