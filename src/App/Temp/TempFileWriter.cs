/*
 * Temporary file that also serves as a write stream provider, and holds a second TempFile over the
 * same FilePath as its cleanup object.
 */
using System;
using Microsoft.Win32.SafeHandles;
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using Microsoft.Web.Deployment;

namespace App.Temp
{
    class TempFileWriter : ur.TempFile, rz.WriteStreamProvider, IDisposable
    {
        System.IDisposable cleanup;

        public TempFileWriter(string fileName, string extension)
            : base(fileName, extension)
        {
            this.cleanup = new ur.TempFile(this.FilePath);
        }

        public TempFileWriter(string fileExtension)
            : this(String.Empty, fileExtension)
        {
        }

        #region IDisposable

        public void Dispose()
        {
            // The cleanup object is disposed once and cleared, so a second Dispose does nothing.
            if (cleanup != null)
            {
                cleanup.Dispose();
                cleanup = null;
            }

            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
