using System;
using System.IO;

namespace App.Journal
{
    /// <summary>
    /// Reads the volume change journal and turns raw records into provider-relative entries.
    /// </summary>
    static class JournalReader
    {
        /// <summary>
        /// 262144 bytes, that is 256 KB, for the journal read buffer.
        /// </summary>
        private const int JournalBufferSize = 262144;
        private const uint FsctlQueryUsnJournal = 0x900F4;

        /// <summary>
        /// A directory entry is checked with one predicate and a file entry with another. Both get
        /// the full path built from rootPath plus the entry path.
        /// </summary>
        static bool IsFilteredOut(Deployment.Journaling.JournalEntry entry, string rootPath)
        {
            // If we are the provider rejecting deleted files that are filtered out of the entire sync,
            // do a fast check to see if rootPath is filtered out by excludes.
            if (entry.IsDirectory &&
                kr.DirectoryAccess.Exists(Paths2.PathHelper.CombineWindowsPath(rootPath, entry.Path)))
                return true;
            // If we are the sync rejecting deleted files filtered out of the entire sync,
            // do a fast check to see if rootPath is filtered out by skips.
            if (!entry.IsDirectory &&
                d.FileOperations.FileExists(Paths2.PathHelper.CombineWindowsPath(rootPath, entry.Path)))
                return true;
            return false;
        }

        /// <summary>
        /// Reads one record at the given byte offset. journalEntriesLen always receives the record
        /// length, even when null is returned, so the caller can move to the next record.
        /// </summary>
        private static Deployment.Journaling.JournalEntry ParseJournalEntry(IntPtr journalEntries,
            long offset,
            string providerPath,
            App.FileCache.FileSystemTableCache list,
            out int journalEntriesLen)
        {
            Deployment.Journaling.JournalEntry parsedJournalEntry = null;

            // Pointer arithmetic goes through ToInt64 plus the offset, so a 64-bit address stays
            // whole.
            IntPtr entryIntPtr = new IntPtr(journalEntries.ToInt64() + offset);
            int providerPathLength = providerPath.Length;

            Microsoft.Web.Deployment.NativeMethods.JOURNAL_ENTRY entry  =
                (Microsoft.Web.Deployment.NativeMethods.JOURNAL_ENTRY)System.Runtime.InteropServices.Marshal.PtrToStructure(entryIntPtr, typeof(Microsoft.Web.Deployment.NativeMethods.JOURNAL_ENTRY));
            // The record length is read before any filtering, so skipped records still advance the
            // offset.
            journalEntriesLen = (int)entry.RecordLength;

            // 2 bytes per char
            string path = list.GetFullPath(entry.ParentFileReferenceNumber);
            // FileNameLength is in bytes and names are two bytes per char, so 24 bytes give 12
            // characters.
            string file = System.Runtime.InteropServices.Marshal.PtrToStringAuto(new IntPtr(journalEntries.ToInt64() + offset + entry.FileNameOffset),
                (int)entry.FileNameLength / 2);

            // File system may not always pass us the right parent file reference
            if (!string.IsNullOrEmpty(path))
            {
                path = Path.Combine(path, file);

                // Events obtained from Journal APIs are present at the DataStore (\\deploymentroot) level.  
                // Chop off everything except the path relative to the providerpath so that it will be
                // a valid path emanating from the provider.
                // Also, only return journal entries *must* be contained within the provider path
                if (path.StartsWith(providerPath, StringComparison.OrdinalIgnoreCase))
                {
                    // Chop off everything except the path relative to the providerpath so that it will be
                    // a valid path emanating from the provider.
                    if (path.Length > providerPathLength)
                    {
                        path = path.Substring(providerPathLength);
                    }
                    // IMPORTANT: journalEntries can be repeated, so it's important to return up the
                    // stack so that the caller can advance the pointer onto the next block of
                    // journalEntries memory.
                    parsedJournalEntry = new Deployment.Journaling.JournalEntry(entry, path);
                }
            }
            // Null means the record lies outside the provider path or its parent is unknown.
            return parsedJournalEntry;
        }

        // Queries the change journal of the volume.
        internal static void ReadJournalData(Microsoft.Win32.SafeHandles.SafeFileHandle file, ref Microsoft.Web.Deployment.NativeMethods.JOURNAL_DATA journalData)
        {
            uint dwBytesReturned = 0;
            bool success;
            // journalData is a struct, so Alloc pins a boxed copy. The native call writes into
            // that copy.
            System.Runtime.InteropServices.GCHandle gch = System.Runtime.InteropServices.GCHandle.Alloc(journalData, System.Runtime.InteropServices.GCHandleType.Pinned);
            IntPtr journalVoid = gch.AddrOfPinnedObject();
            try
            {
                // A query control code takes no input buffer, so the input pointer is zero and the
                // input size is 0.
                success = lk.NativeFileApi.DeviceIoControl(
                    file,
                    FsctlQueryUsnJournal,
                    IntPtr.Zero,
                    0,
                    journalVoid,
                    (uint)System.Runtime.InteropServices.Marshal.SizeOf(journalData),
                    out dwBytesReturned,
                    IntPtr.Zero);
                // The result is read back while the copy is still pinned.
                if (success)
                {
                    journalData = (Microsoft.Web.Deployment.NativeMethods.JOURNAL_DATA)System.Runtime.InteropServices.Marshal.PtrToStructure(journalVoid, typeof(Microsoft.Web.Deployment.NativeMethods.JOURNAL_DATA));
                }
            }
            finally
            {
                // The handle is released even if the native call throws.
                gch.Free();
            }

            if (!success)
            {
                lk.NativeFileApi.ThrowLastError();
            }
        }
    }
}
