using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Access;
using Deployment.Resources;
using Deployment.Session;
using Providers4;

namespace p
{
    /// <summary>
    /// The filePath object: a file on disk. Its key is the path as given for the root of a sync
    /// and the file's name for a file in a folder. Subclasses report its attributes; this class
    /// reads its content and writes, updates and deletes it.
    /// </summary>
    internal abstract class ProviderEntry : acp.ProviderBase
    {
        private readonly xq.ProviderFilter _filter;
        private readonly string _relativePath;
        private readonly bool _isAppFileType;
        private FileSystem4.FileEntry _fileEntry;

        protected ProviderEntry(ProviderInfo info, DeploymentContext context, xq.ProviderFilter filter, string relativePath, FileSystem4.FileEntry fileEntry, bool isAppFileType)
            : base(info, context)
        {
            _filter = filter;
            _relativePath = relativePath;
            _fileEntry = fileEntry;
            _isAppFileType = isAppFileType;
        }

        public override string ProviderName
        {
            get { return "filePath"; }
        }

        /// <summary>
        /// The path as given: the file's name below its folder, or the whole path of a file synced
        /// on its own.
        /// </summary>
        protected string RelativeFilePath
        {
            get { return _relativePath; }
        }

        /// <summary>
        /// The file's full path on disk: the folder's full path joined with the name, or the path
        /// as given.
        /// </summary>
        public string FullPath
        {
            get { return _filter == null ? _relativePath : System.IO.Path.Combine(_filter.FullPath, _relativePath); }
        }

        /// <summary>
        /// The file's metadata (size, attributes, last write time), read from disk on first use
        /// unless it was handed in.
        /// </summary>
        protected FileSystem4.FileEntry FileEntry
        {
            get
            {
                if (_fileEntry == null)
                {
                    _fileEntry = new FileSystem4.FileEntry(FullPath);
                }
                return _fileEntry;
            }
        }

        /// <summary>
        /// Set for the application's own file types, whose last write time takes no part in
        /// comparisons.
        /// </summary>
        protected bool IsAppFileType
        {
            get { return _isAppFileType; }
        }

        /// <summary>
        /// The path below the root of the sync, joined with backslashes: empty for a file synced
        /// on its own, "a.txt" and "sub\b.txt" for files below a folder.
        /// </summary>
        public override string Path
        {
            get
            {
                if (_filter == null)
                {
                    return string.Empty;
                }
                return _filter.Path.Length == 0 ? _relativePath : _filter.Path + "\\" + _relativePath;
            }
        }

        /// <summary>
        /// Set where the filePath writer writes to a path other than the one it reports; the trace
        /// of its changes then names filePathLib.
        /// </summary>
        internal bool FilePathWriterSpecialPath { get; set; }

        public override AccessFlags EntryFlags
        {
            get { return AccessFlags.File | AccessFlags.HasStream; }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            return new nb.AttributeData("path", new vv.PathValue(_relativePath), pe.AttributeKind.Key);
        }

        public override dk.ObjectResolver GetObjectResolver()
        {
            return new DeployProviders.DeployProvider();
        }

        /// <summary>
        /// Opens the file for reading.
        /// </summary>
        public override Stream GetStream()
        {
            try
            {
                return FileStreams.FileStreamFactory.OpenFileStream(FullPath, FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
                LogError(Context, null, e, FullPath, StringResources.IOOperation_ReadFile);
                throw;
            }
        }

        /// <summary>
        /// Writes the file from the source item's content, then gives it the source's last write
        /// time and attributes where the source reports them.
        /// </summary>
        public override void Add(fy.SyncItem source, bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
            try
            {
                using (Stream input = source.GetStream())
                using (Stream output = FileStreams.FileStreamFactory.OpenFileStream(FullPath, FileMode.Create, FileAccess.Write))
                {
                    input.CopyTo(output);
                    Context.Summary.AddBytesCopied(output.Position);
                }
                ml.ConfigAttribute attribute;
                if (source.Attributes.TryGetValue("lastWriteTime", out attribute))
                {
                    d.FileOperations.SetLastWriteTime(FullPath, attribute.GetValue<DateTime>());
                }
                if (source.Attributes.TryGetValue("attributes", out attribute))
                {
                    d.FileOperations.SetAttributes(FullPath, attribute.GetValue<FileAttributes>());
                }
            }
            catch (Exception e)
            {
                LogError(Context, null, e, FullPath, StringResources.IOOperation_CreateFile);
                throw;
            }
            _fileEntry = null;
        }

        public override void Delete(bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
            try
            {
                d.FileOperations.DeleteFile(FullPath);
            }
            catch (Exception e)
            {
                LogError(Context, null, e, FullPath, StringResources.IOOperation_DeleteFile);
                throw;
            }
        }

        /// <summary>
        /// Traces a failed file operation (operation names it, path is the file) as an error,
        /// unless the Win32 code of the failure is one of ignoredCodes.
        /// </summary>
        internal static void LogError(DeploymentContext context, int[] ignoredCodes, Exception exception, string path, string operation)
        {
            int code = Marshal.GetHRForException(exception) & 0xFFFF;
            if (ignoredCodes != null && Array.IndexOf(ignoredCodes, code) >= 0)
            {
                return;
            }
            context.Trace(new Tracing.TraceMessage(TraceLevel.Error, operation, path, exception.Message));
        }

        /// <summary>
        /// True for a security descriptor that holds nothing: none at all, or the empty DACL "D:".
        /// </summary>
        internal static bool IsEmptyValue(string securityDescriptor)
        {
            return string.IsNullOrEmpty(securityDescriptor) || securityDescriptor == "D:";
        }

        /// <summary>
        /// A file's content may be rewritten by the parameter entries that name it (TextFile,
        /// XmlFile, TextFilePosition).
        /// </summary>
        public override bool IsParameterizable
        {
            get { return true; }
        }
    }
}
