using System;
using System.IO;
using System.Security.AccessControl;

namespace d
{
    /// <summary>
    /// Static file helpers over System.IO: existence, attributes, times, security and deletion.
    /// </summary>
    internal static class FileOperations
    {
        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// The attributes of a file or folder; a missing path throws FileNotFoundException.
        /// </summary>
        public static FileAttributes GetAttributes(string path)
        {
            return File.GetAttributes(path);
        }

        public static void SetAttributes(string path, FileAttributes attributes)
        {
            File.SetAttributes(path, attributes);
        }

        public static void SetLastWriteTime(string path, DateTime lastWriteTime)
        {
            File.SetLastWriteTimeUtc(path, lastWriteTime);
        }

        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// Writes the changed sections of the security descriptor to the file.
        /// </summary>
        public static void SetAccessControl(string path, Deployment.Security.SecurityDescriptorBase security)
        {
            security.SaveSecurity(path, false);
        }

        public static Deployment.Security.SecurityDescriptorBase GetAccessControl(string path, AccessControlSections sections)
        {
            return new global::RegistrySecurity.RegistryAccessSecurity(path, sections);
        }

        public static void CopyFile(string sourcePath, string destinationPath)
        {
            File.Copy(sourcePath, destinationPath);
        }

        /// <summary>
        /// Moves the file; with overwrite, a file already at the destination is replaced.
        /// </summary>
        /// <summary>
        /// Clears the read-only and other attributes of an existing file, so it can be replaced.
        /// </summary>
        public static void ClearAttributes(string path)
        {
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
            }
        }

        public static void MoveFile(string sourcePath, string destinationPath, bool overwrite)
        {
            if (overwrite && File.Exists(destinationPath))
            {
                File.Delete(destinationPath);
            }
            File.Move(sourcePath, destinationPath);
        }

        /// <summary>
        /// The binary security descriptor (access rules) of a file or folder. The buffer is the
        /// caller's scratch space for native reads; the managed read does not need it.
        /// </summary>
        public static byte[] GetSecurityDescriptor(string path, byte[] buffer)
        {
            FileSystemSecurity security;
            if (Directory.Exists(path))
            {
                security = Directory.GetAccessControl(path, AccessControlSections.Access);
            }
            else
            {
                security = File.GetAccessControl(path, AccessControlSections.Access);
            }
            return security.GetSecurityDescriptorBinaryForm();
        }
    }
}
