namespace FileContent
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Microsoft.Web.Deployment;
    using Deployment.Resources;
    using Deployment.Session;
    using FileStreams;
    using FtpTransport;
    using Severity;

    /// <summary>
    /// FileProvider
    /// </summary>
    internal class FileContentProvider : App.SqlScripts.SqlScriptProviderBase
    {
        /// <summary>
        /// Set once in the constructor; it routes every read, write and metadata query to FTP or
        /// the local file system.
        /// </summary>
        private bool isFtpPath;
        private string providerName;
        private string filePath;
        private IDBProvider dbProvider;
        private Level fileLocation;

        /// <summary>
        /// Constructor
        /// </summary>
        public FileContentProvider(DeploymentContext context, string name, Level location)
            : this(context, name, location, name)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public FileContentProvider(DeploymentContext context, string name, Level location, IDBProvider db)
            : this(context, name, location, name)
        {
            this.dbProvider = db;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public FileContentProvider(DeploymentContext context, string name, Level location, string provider)
            : base(context)
        {
            providerName = name;
            fileLocation = location;
            filePath = provider;

            // The path is checked for FTP only once, so FilePath must not change after
            // construction.
            if (Paths2.PathHelper.IsFtpPath(provider))
            {
                isFtpPath = true;
            }
        }

        /// <summary>
        /// Create XML document element and attributes
        /// </summary>
        public override void GetAttributes(aab.AttributeWriter element)
        {
            // Throws before any stream is opened if the location is Unknown, the path is empty or
            // the file does not exist.
            ValidateAccess(ProviderName, FileLocation, FilePath, Context);

            using (IDisposable oldCtx = CreateSecurityCtx(FileLocation))
            {
                if (isFtpPath)
                {
                    FileEntries.FileEntry listedItem = FtpHelper.GetListedItem(Context, FilePath);
                    element.Add(new nb.AttributeData("size", listedItem.Size2));
                    element.Add(new nb.AttributeData("lastWriteTime", listedItem.LastWriteTime2));
                }
                else
                {
                    // The SQLite executable runs before the file is measured, so size and
                    // lastWriteTime describe the file after that run.
                    if (DbProvider != null && DbProvider is xp.SqliteProviderBase)
                    {
                        ((xp.SqliteProviderBase)DbProvider as xp.SqliteProviderBase).RunExecutable(this.providerName);
                    }

                    FileSystem4.FileEntry fInfo = new FileSystem4.FileEntry(FilePath);

                    element.Add(new nb.AttributeData("size", fInfo.FileSize));
                    element.Add(new nb.AttributeData("lastWriteTime", fInfo.LastWriteTime));
                }
            }

        }

        /// <summary>
        /// Validates the specified location type.
        /// </summary>
        /// <param name="providerName">Name of the provider.</param>
        /// <param name="location">The location.</param>
        /// <param name="uri">The URI.</param>
        /// <param name="context">The context.</param>
        public static void ValidateAccess(string providerName, Level location, string uri, DeploymentContext context)
        {
            // An Unknown location or an empty path is reported as a missing file without touching
            // the file system.
            if (location == Level.Unknown || string.IsNullOrEmpty(uri))
            {
                throw new DeploymentException(StringResources.FileNotFound);
            }

            using (IDisposable oldCtx = CreateSecurityCtx(location))
            {
                // An FTP path is accepted only when FtpHelper.DirectoryExists finds it and
                // FileExists finds it as well.
                if ((Paths2.PathHelper.IsFtpPath(uri) && !FtpHelper.DirectoryExists(context, uri)) || !d.FileOperations.FileExists(uri))
                {
                    throw new DeploymentException(StringResources.FileNotFound_FileName, new object[] { providerName });
                }
            }
        }

        /// <summary>
        /// Create security context based on specified file location.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns>return impersonation IDisposable object if the location is physical, otherwise, empty IDisposable.</returns>
        private static IDisposable CreateSecurityCtx(Level location)
        {
            // Physical files are accessed under an impersonated identity. Other locations get
            // Stream.Null, so disposing it is harmless.
            if (location == Level.Physical)
            {
                return mp.IdentityProvider.Impersonate();
            }
            else
            {
                return Stream.Null;
            }
        }

        /// <summary>
        /// Gets the stream for writing, based on if the provider is an FTP provider or not.
        /// </summary>
        /// <returns></returns>
        private Stream GetWriteStream()
        {
            if (isFtpPath)
            {
                return FtpHelper.OpenUploadStream(Context, FilePath);
            }
            else
            {
                // FileMode.Create truncates any existing file, so a write always replaces the
                // whole content.
                return FileStreamFactory.OpenFileStream(FilePath, FileMode.Create, FileAccess.Write);
            }
        }

        private string ProviderName
        {
            get { return providerName; }
        }

        private string FilePath
        {
            get { return filePath; }
        }

        private Level FileLocation
        {
            get { return fileLocation; }
        }

        private IDBProvider DbProvider
        {
            get { return dbProvider; }
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="simulate"></param>
        public override void Add(fy.SyncItem tag, bool simulate)
        {
            // A simulated Add writes nothing and logs nothing.
            if (simulate)
            {
                return;
            }

            try
            {
                Context.Trace(new Tracing.TraceMessage(TraceLevel.Verbose, StringResources.GettingStreamForObjectWithPath, tag.Name, tag.Path));

                // The source stream opens before impersonation starts, so only the destination is
                // opened under the impersonated identity.
                using (Stream sourceStream = tag.GetStream())
                using (IDisposable oldSecurityContext = CreateSecurityCtx(FileLocation))
                using (Stream fileStream = this.GetWriteStream())
                {
                    Streams.StreamHelper.CopyStream(sourceStream, fileStream);
                }
            }
            catch (Exception e)
            {
                // Failures are logged with the provider name and then rethrown unchanged.
                p.ProviderEntry.LogError(Context, new int[0], e, ProviderName, StringResources.IOOperation_CreateFile);
                throw;
            }
        }

        public override void Update(fy.SyncItem tag, bool simulate)
        {
            Add(tag, simulate);
        }

        public override Access.AccessFlags EntryFlags
        {
            get
            {
                // A script is a file with content, which a package stores.
                return Access.AccessFlags.File | Access.AccessFlags.HasStream;
            }
        }

        public override long Size
        {
            get
            {
                // The size is always reported as 0. The real size comes from GetAttributes.
                return 0L;
            }
        }

        public override Stream GetStream()
        {
            Stream stream;
            try
            {
                using (IDisposable oldSecurityContext = CreateSecurityCtx(FileLocation))
                {
                    if (isFtpPath)
                    {
                        stream = FtpHelper.OpenDownloadStream(Context, FilePath);
                    }
                    else
                    {
                        stream = FileStreamFactory.OpenFileStream(FilePath, FileMode.Open, FileAccess.Read);
                    }
                }
            }
            catch (Exception e)
            {
                try
                {
                    // The file is held open by another process: open it again allowing shared writes.
                    if (aag.ComErrorHelper.HResultEquals(e, xj.NativeErrorCode.SharingViolation))
                    {
                        using (IDisposable oldSecurityContext = CreateSecurityCtx(FileLocation))
                        {
                            // FileShare.Write lets the read succeed while another process keeps
                            // the file open for writing.
                            stream = FileStreamFactory.OpenFileAdvanced(FilePath, FileMode.Open, FileAccess.Read, FileShare.Write,
                                null /* size */, null /* modification time */);
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (Exception readException)
                {
                    p.ProviderEntry.LogError(Context, null, readException, FilePath, StringResources.IOOperation_ReadFile);
                    throw;
                }
            }
            return stream;
        }
    }
}
