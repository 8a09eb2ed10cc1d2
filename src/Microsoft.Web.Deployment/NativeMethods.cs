using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// The Win32 types that the file calls of lk.NativeFileApi pass and return.
    /// </summary>
    internal static partial class NativeMethods
    {
        /// <summary>
        /// The Win32 error codes that the file layer tells apart.
        /// </summary>
        internal enum Win32ErrorCode
        {
            Success = 0,
            ERROR_FILE_NOT_FOUND = 2,
            PathNotFound = 3,
            AccessDenied = 5,
            ERROR_INVALID_HANDLE = 6,
            SharingViolation = 32,
            ERROR_INVALID_NAME = 123,
        }

        /// <summary>
        /// The generic access rights CreateFile takes.
        /// </summary>
        [System.Flags]
        internal enum GenericAccessRight : uint
        {
            GENERIC_WRITE = 0x40000000,
            GENERIC_READ = 0x80000000,
        }

        /// <summary>
        /// What GetFileAttributesEx returns: the standard level fills WIN32_FILE_ATTRIBUTE_DATA.
        /// </summary>
        internal enum GET_FILEEX_INFO_LEVELS
        {
            GetFileExInfoStandard = 0,
        }

        /// <summary>
        /// A time as 100-nanosecond intervals since 1 January 1601 (UTC), split in two halves.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct FILETIME
        {
            public uint dwLowDateTime;
            public uint dwHighDateTime;

            public FILETIME(System.DateTime time)
            {
                long fileTime = time.ToFileTimeUtc();
                dwLowDateTime = (uint)fileTime;
                dwHighDateTime = (uint)(fileTime >> 32);
            }
        }

        /// <summary>
        /// A file's attributes, times and size, as GetFileAttributesEx fills them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WIN32_FILE_ATTRIBUTE_DATA
        {
            public FileAttributes dwFileAttributes;
            public FILETIME ftCreationTime;
            public FILETIME ftLastAccessTime;
            public FILETIME ftLastWriteTime;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
        }
    }
}
