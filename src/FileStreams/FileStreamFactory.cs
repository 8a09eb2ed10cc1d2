namespace FileStreams
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;  // Marshal
    using Microsoft.Win32.SafeHandles;
    using Microsoft.Web.Deployment;
    using Deployment.Resources;

    internal static class FileStreamFactory
    {
        internal static FileStream OpenFile(string filename, FileMode fileMode)
        {
            // Any mode other than Append also gets read access; Append opens for write only.
            FileAccess fileAccess = (fileMode != FileMode.Append) ? FileAccess.ReadWrite : FileAccess.Write;

            return OpenFileStream(filename, fileMode, fileAccess);
        }

        // Provide control over the FileMode and FileAccess passed to CreateFile
        internal static FileStream OpenFileStream(string filename, FileMode fileMode, FileAccess fileAccess)
        {
            // Other processes may read the file but not write it while this stream is open.
            return OpenFileAdvanced(filename, fileMode, fileAccess, FileShare.Read, null, null);
        }

        internal static FileStream OpenFileWithTimes(string filename, FileMode fileMode, long size, DateTime lastUpdateTime)
        {
            FileAccess fileAccess = (fileMode != FileMode.Append) ? FileAccess.ReadWrite : FileAccess.Write;

            return OpenFileAdvanced(filename, fileMode, fileAccess, FileShare.Read, size, lastUpdateTime);
        }

        internal static FileStream OpenFileAdvanced(string filename, FileMode fileMode, FileAccess fileAccess, FileShare fileShare,
            long? size, DateTime? lastUpdateTime = null)
        {
            // CreateFile has no append disposition; the stream is positioned at the end instead
            bool append = fileMode == FileMode.Append;
            if (append)
                fileMode = FileMode.OpenOrCreate;

            SafeFileHandle hFile;

            // The native path normalizes long paths. The managed fallback below only changes
            // backslashes to forward slashes.
            if (jc.RuntimeContext.UseManagedFileIo == false)
            {
                hFile = null;
                NativeMethods.Win32ErrorCode errorCode = NativeMethods.Win32ErrorCode.Success;

                string fullPathFileName = PathUtilities.PathHelper.NormalizeLongPath(filename);

                // The loop runs once unless a locked file is copied aside, which raises the count
                // to 2 for one retry.
                int retryTimes = 1;

                for (int i = 0; i < retryTimes; i++)
                {
                    // We need to specify FILE_ATTRIBUTE_NORMAL specifically, else discretionary ACLs will be attached to the created file
                    hFile = lk.NativeFileApi.CreateFileW(fullPathFileName,
                        ToWin32FileAccess(fileAccess),
                        fileShare,
                        IntPtr.Zero,
                        fileMode,
                        128,
                        IntPtr.Zero);

                    if (hFile.IsInvalid)
                    {
                        errorCode = (NativeMethods.Win32ErrorCode)Marshal.GetLastWin32Error();
                        // PathNotFound on an extended drive path is reported as AccessDenied.
                        if (errorCode == NativeMethods.Win32ErrorCode.PathNotFound && PathUtilities.PathHelper.IsExtendedDrivePath(filename))
                        {
                            errorCode = NativeMethods.Win32ErrorCode.AccessDenied;
                        }
                        else if (abs.RuntimeEnvironment.RenameLockedFiles || a.ConnectionLimits.LockedFileMode != 0)
                        {
                            // Take a copy of the file, move it back over the original and retry.
                            if (i == 0 && errorCode == NativeMethods.Win32ErrorCode.SharingViolation)
                            {
                                if (filename.Length > 0 && PathUtilities.PathHelper.MatchesExtensionFilter(filename, a.ConnectionLimits.LockedFileExtensions))
                                {
                                    string tempFileName = fullPathFileName + ".DORVODEXTMP";
                                    try
                                    {
                                        if (d.FileOperations.FileExists(tempFileName))
                                            d.FileOperations.DeleteFile(tempFileName);

                                        d.FileOperations.CopyFile(fullPathFileName, tempFileName);
                                        d.FileOperations.MoveFile(tempFileName, fullPathFileName, false);
                                    }
                                    catch { }
                                    retryTimes = 2;
                                }
                            }
                        }
                    }
                }

                if (hFile.IsInvalid)
                {
                    lk.NativeFileApi.ThrowForError(errorCode, filename);
                }
                else
                {
                    if (lastUpdateTime.HasValue)
                    {
                        NativeMethods.FILETIME fileTime = new NativeMethods.FILETIME(lastUpdateTime.Value);
                        // The file time is written only when a value was passed; a value of null
                        // leaves the file's time unchanged.
                        lk.NativeFileApi.SetFileTime(hFile, IntPtr.Zero, IntPtr.Zero, ref fileTime);
                    }
                }

                if (a.ConnectionLimits.PreallocateFiles)
                {
                    // Files of 800 bytes or less are never preallocated. The file pointer is moved
                    // back to 0 after the end of file is extended.
                    if (size.HasValue && size.Value > 800L)
                    {
                        if (lk.NativeFileApi.SetFilePointerEx(hFile, Convert.ToUInt64(size.Value), IntPtr.Zero, 0u))
                        {
                            lk.NativeFileApi.SetEndOfFile(hFile);
                            lk.NativeFileApi.SetFilePointerEx(hFile, 0ul, IntPtr.Zero, 0u);
                        }
                    }
                }
                FileStream nativeStream = new FileStream(hFile, fileAccess);
                if (append)
                    nativeStream.Seek(0L, SeekOrigin.End);
                return nativeStream;
            }

            string forwardSlashFileName = filename;
            if (filename.Contains("\\"))
                forwardSlashFileName = filename.Replace('\\', '/');
            FileStream managedStream = new FileStream(forwardSlashFileName, fileMode, fileAccess);
            if (append)
                managedStream.Seek(0L, SeekOrigin.End);
            return managedStream;
        }

        /// <summary>
        /// Any value other than Read, Write or ReadWrite throws an ArgumentException.
        /// </summary>
        private static NativeMethods.GenericAccessRight ToWin32FileAccess(FileAccess fileAccess)
        {
            if (fileAccess == FileAccess.Read)
                return NativeMethods.GenericAccessRight.GENERIC_READ;
            else if (fileAccess == FileAccess.Write)
                return NativeMethods.GenericAccessRight.GENERIC_WRITE;
            else if (fileAccess == FileAccess.ReadWrite)
                return NativeMethods.GenericAccessRight.GENERIC_READ | NativeMethods.GenericAccessRight.GENERIC_WRITE;

            throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, StringResources.ArgumentIsNotValid, "fileAccess"), "fileAccess");
        }
    }
}
