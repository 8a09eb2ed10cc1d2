/*
 * Extends the base file entry with three members. Its label is only the file-name part of
 * FilePath. Its size raises a file-not-found error for any entry that is not a file. Its security
 * descriptor is read from NormalizedPath for the requested access-control sections.
 */
using System.IO;
using System.Security.AccessControl;
using nativemethods = Microsoft.Web.Deployment.NativeMethods;

namespace FileSystem4
{
    class FileEntry : FileSystem2.FileEntry
    {
        public FileEntry(string name) : base(name)
        {
        }

        public FileEntry(string name, nativemethods.WIN32_FILE_ATTRIBUTE_DATA fileData) : base(name, fileData)
        {
        }

        public override string Label
        {
            get { return Path.GetFileName(FilePath); }
        }

        public long FileSize
        {
            get
            {
                if (!IsFile())
                {
                    // Every non-file entry takes this branch, including a directory, and is
                    // reported as ERROR_FILE_NOT_FOUND with its FilePath.
                    lk.NativeFileApi.ThrowForError(nativemethods.Win32ErrorCode.ERROR_FILE_NOT_FOUND, FilePath);
                }

                return base.Size;
            }
        }

        public bt.FileSecurityDescriptor GetSecurityDescriptor(AccessControlSections includeSections)
        {
            return new bt.FileSecurityDescriptor(NormalizedPath, includeSections);
        }
    }
}
