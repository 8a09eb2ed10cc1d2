/*
 * Abstract transaction over one file path. Commit, Rollback and IsCommitted are left to
 * subclasses, and IChangeTracked.IsEnabled reads and writes IsCommitted.
 */
using System;

namespace FileTransactions
{
    internal abstract class FileTransaction : IDisposable, ty.IChangeTracked
    {
        private string path;

        internal abstract void Commit();
        internal abstract void Rollback();
        public abstract bool IsCommitted { get; internal set; }

        /// <summary>
        /// The finalizer and Dispose both route to Dispose(bool), which subclasses override.
        /// Dispose suppresses finalization, so the finalizer does not run after an explicit
        /// Dispose.
        /// </summary>
        ~FileTransaction()
        {
            this.Dispose(false);
        }

        protected FileTransaction(string path)
        {
            // An empty path is rejected as well, even though the exception type names only null.
            if(string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            this.path = path;
        }
        
        public string FilePath
        {
            get { return this.path; }
        }
        
        #region IDisposable Members
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
        }

        bool ty.IChangeTracked.IsEnabled
        {
            get { return this.IsCommitted; }
            set { this.IsCommitted = value; }
        }
        #endregion
        
    }
}
