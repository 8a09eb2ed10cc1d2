using System;
using System.Collections.Generic;
using System.IO;
using aab;
using Deployment.Resources;
using Deployment.Session;
using hf;
using Microsoft.Web.Deployment;
using nb;
using pe;
using Providers4;

namespace xq
{
    /// <summary>
    /// The dirPath object: a folder on disk. Its key is the path as given for the root of a sync
    /// and the folder's name for a child; its children are its sub-folders (dirPath) and its files
    /// (filePath).
    /// </summary>
    internal class ProviderFilter : acp.ProviderBase
    {
        private readonly ProviderFilter _parent;
        private readonly string _path;
        private readonly ProviderFolder _folder;

        internal ProviderFilter(ProviderInfo info, DeploymentContext context, ProviderFilter parent, string path, ProviderFolder folder)
            : base(info, context)
        {
            _parent = parent;
            _path = path;
            _folder = folder;
        }

        public override string ProviderName
        {
            get { return "dirPath"; }
        }

        /// <summary>
        /// The folder this one lies in, or null for the root of a sync.
        /// </summary>
        public ProviderFilter Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// The folder's full path on disk: the parent's full path joined with the name, or the path
        /// as given for the root.
        /// </summary>
        public string FullPath
        {
            get { return _parent == null ? _path : System.IO.Path.Combine(_parent.FullPath, _path); }
        }

        /// <summary>
        /// The folder's name.
        /// </summary>
        protected string FolderName
        {
            get { return _folder.Label; }
        }

        /// <summary>
        /// The path below the root of the sync, joined with backslashes: empty for the root,
        /// "sub" and "sub\deeper" for the folders below it.
        /// </summary>
        public override string Path
        {
            get
            {
                if (_parent == null)
                {
                    return string.Empty;
                }
                return _parent.Path.Length == 0 ? _path : _parent.Path + "\\" + _path;
            }
        }

        /// <summary>
        /// Set where the dirPath writer writes to a path other than the one it reports; the trace
        /// of its changes then names dirPathLib.
        /// </summary>
        internal bool DirPathWriterSpecialPath { get; set; }

        public override AttributeData CreateKeyAttributeData()
        {
            return new AttributeData("path", new vv.PathValue(_path), AttributeKind.Key);
        }

        public override dk.ObjectResolver GetObjectResolver()
        {
            return new FilePaths.FilePathProvider();
        }

        /// <summary>
        /// A missing folder reports a not-found error. The security descriptor is read only when
        /// access lists are included; otherwise an empty DACL "D:" stands for it.
        /// </summary>
        public override void GetAttributes(AttributeWriter writer)
        {
            if (!kr.DirectoryAccess.Exists(FullPath))
            {
                writer.AddError(new DeploymentException(StringResources.DirectoryNotFoundException, new object[] { FullPath }));
                return;
            }
            try
            {
                writer.Add(new AttributeData("attributes", (Values.ValueBase)new ps.AttributeValue(d.FileOperations.GetAttributes(FullPath))));
                if (!Context.IsDryRun)
                {
                    writer.Add(new AttributeData("securityDescriptor", "D:"));
                }
                else
                {
                    writer.Add(new AttributeData("securityDescriptor", Convert.ToBase64String(d.FileOperations.GetSecurityDescriptor(FullPath, Context.CopyBuffer))));
                }
                writer.Add(new AttributeData("parentSecurityDescriptors", string.Empty, AttributeKind.Hidden));
            }
            catch (DeploymentException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new DeploymentException(ex, StringResources.DirectoryNotFoundException, new object[] { FullPath });
            }
        }

        /// <summary>
        /// The sub-folders, then the files, each by name; none for a folder that is not there.
        /// </summary>
        /// <summary>
        /// Whether the folder's sub-folders and files are its children (they are unless it is
        /// turned off).
        /// </summary>
        internal bool Traverse { get; set; } = true;

        public override IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            List<acp.ProviderBase> children = new List<acp.ProviderBase>();
            if (!Traverse || !kr.DirectoryAccess.Exists(FullPath))
            {
                return children;
            }
            string[] directories = kr.DirectoryAccess.GetDirectories(FullPath);
            Array.Sort(directories, StringComparer.OrdinalIgnoreCase);
            foreach (string directory in directories)
            {
                ProviderFolder folder = new ProviderFolder(directory);
                children.Add(new ProviderFilter(Info, Context, this, folder.Label, folder));
            }
            string[] files = kr.DirectoryAccess.GetFiles(FullPath);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                children.Add(new FileSyncProviders.FileAttributeSource(Info, Context, this, System.IO.Path.GetFileName(file)));
            }
            return children;
        }

        /// <summary>
        /// Creates the folder.
        /// </summary>
        public override void Add(fy.SyncItem source, bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
            try
            {
                kr.DirectoryAccess.Create(FullPath);
            }
            catch (Exception e)
            {
                p.ProviderEntry.LogError(Context, null, e, FullPath, StringResources.IOOperation_CreateDirectory);
                throw;
            }
        }

        /// <summary>
        /// Removes the folder with whatever is still in it: a folder found only on the destination
        /// is deleted without its children being visited.
        /// </summary>
        public override void Delete(bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
            try
            {
                kr.DirectoryAccess.Delete(FullPath, true);
            }
            catch (Exception e)
            {
                p.ProviderEntry.LogError(Context, null, e, FullPath, StringResources.IOOperation_DeleteDirectory);
                throw;
            }
        }

        /// <summary>
        /// A dirPath source makes a sub-folder and a filePath source a file, both named by the
        /// source's key; any other kind is not taken.
        /// </summary>
        public override acp.ProviderBase AddChild(fy.SyncItem source, int position, bool whatIf)
        {
            string name = source.KeyAttribute.GetValue<string>();
            if (source.Name == "dirPath")
            {
                return new ProviderFilter(Info, Context, this, name, new ProviderFolder(System.IO.Path.Combine(FullPath, name)));
            }
            if (source.Name == "filePath")
            {
                return new FileSyncProviders.FileAttributeSource(Info, Context, this, name);
            }
            return null;
        }
    }
}
