/*
 * Opens the volume that holds a given file or directory and reads its USN change journal metadata
 * into fields. The constructor opens the volume handle and then calls ReadJournalData.
 * ReadJournalData can be called again to refresh the values, and Dispose releases the handle.
 */
using Microsoft.Web.Deployment;
using Microsoft.Win32.SafeHandles;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;


namespace UsnJournal
{
    internal class UsnJournalReader : IDisposable
    {
        private SafeFileHandle volumeHandle;
        private string volumePath;
        private string path;
        private Int64 journalId;
        private Int64 firstUsn;
        private Int64 nextUsn;
        private Int64 lowestValidUsn;
        private Int64 maximumUsn;
        private Int64 currentUsn;
        private Int64 maximumSize;
        private Int64 allocationDelta;

        internal UsnJournalReader(string fileOrDirPath)
        {
            this.volumePath = String.Empty;
            Open(fileOrDirPath);
        }
        #region Private methods
        
        private void Open(string fileOrDirPath)
        {
            this.path = fileOrDirPath;
            String volPath = String.Empty;

            // Only the drive prefix of the path is opened, so the handle covers the whole volume.
            volPath = Paths2.PathHelper.GetDrivePrefix(fileOrDirPath);

            this.volumeHandle = 
                lk.NativeFileApi.CreateFile(volPath, 
                                         FileAccess.Read, 
                                         FileShare.ReadWrite, 
                                         IntPtr.Zero,
                                         FileMode.Open, 0, IntPtr.Zero);
             
            // On failure, the last Win32 error is passed to ThrowForError together with the
            // caller's path rather than the volume path.
            if(this.volumeHandle.IsInvalid)
            {
                NativeMethods.Win32ErrorCode errCode = 
                    (NativeMethods.Win32ErrorCode)Marshal.GetLastWin32Error();
                
                lk.NativeFileApi.ThrowForError(errCode, fileOrDirPath);
            }

            // volumePath is set only after the handle opens, so it stays empty if Open threw.
            this.volumePath = volPath;

            this.ReadJournalData();
        }

        internal void ReadJournalData()
        {
            try
            {
                NativeMethods.JOURNAL_DATA jd = new NativeMethods.JOURNAL_DATA();
                App.Journal.JournalReader.ReadJournalData(this.volumeHandle, ref jd);
                
                this.journalId = (Int64)jd.UsnJournalID;
                this.firstUsn = jd.FirstUsn;
                this.nextUsn = jd.NextUsn;
                this.lowestValidUsn = jd.LowestValidUsn;
                this.maximumUsn = jd.MaxixmumUsn;

                this.maximumSize = (Int64)jd.MaximumSize;
                this.allocationDelta = (Int64)jd.AllocationDelta;

                // Every read resets currentUsn to FirstUsn, discarding any earlier position.
                this.currentUsn = this.firstUsn;
            }
            catch(Win32Exception ex)
            {
                // Win32 errors from the read are rethrown through ThrowForError with the volume
                // path; other exceptions pass through unchanged.
                lk.NativeFileApi.ThrowForError((NativeMethods.Win32ErrorCode)ex.NativeErrorCode, this.volumePath);
            }
        }

        internal Int64 NextUsn
        {
            get { return this.nextUsn; }
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            SafeFileHandle hdl = this.volumeHandle;
            // The field is cleared before the handle is disposed, so a repeated Dispose finds null
            // and does nothing.
            if(this.volumeHandle != null)
            {
                this.volumeHandle = null;
                hdl.Dispose();
            }
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
