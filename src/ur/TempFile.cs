using System;
using System.IO;
using Deployment.Session;

namespace ur
{
    /// <summary>
    /// A file in the temporary folder that holds content while a sync works on it (an object's
    /// content rewritten by a parameter, a script to run). It is deleted when disposed; one made
    /// for a deployment context is kept among the context's values, so it is deleted when the
    /// context releases its resources.
    /// </summary>
    internal class TempFile : IDisposable
    {
        private readonly string _filePath;

        internal TempFile(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// Makes an empty file named fileName followed by extension; with no file name, a new
        /// unique one is used.
        /// </summary>
        protected TempFile(string fileName, string extension)
            : this(Path.Combine(Path.GetTempPath(), (string.IsNullOrEmpty(fileName) ? Guid.NewGuid().ToString("N") : fileName) + extension))
        {
            using (File.Create(_filePath))
            {
            }
        }

        internal string FilePath
        {
            get { return _filePath; }
        }

        /// <summary>
        /// Makes an empty file whose name ends with extension.
        /// </summary>
        internal static TempFile Create(string extension, DeploymentContext context)
        {
            string filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            using (File.Create(filePath))
            {
            }
            TempFile tempFile = new TempFile(filePath);
            if (context != null)
            {
                context.SetValue(typeof(TempFile).FullName + ":" + filePath, tempFile);
            }
            return tempFile;
        }

        /// <summary>
        /// Opens the file for writing from its start, dropping what it held.
        /// </summary>
        public Stream GetWriteStream()
        {
            return new FileStream(_filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
        }

        internal Stream GetFileReadStream()
        {
            return new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public void Dispose()
        {
            if (File.Exists(_filePath))
            {
                File.Delete(_filePath);
            }
        }
    }
}
