using System.IO;

namespace kr
{
    /// <summary>
    /// Static folder helpers over System.IO: existence, creation, listing and deletion.
    /// </summary>
    internal static class DirectoryAccess
    {
        public static bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        public static void Create(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Writes the changed sections of the security descriptor to the folder.
        /// </summary>
        public static void SetAccessControl(string path, Deployment.Security.SecurityDescriptorBase security)
        {
            security.SaveSecurity(path, true);
        }

        public static Deployment.Security.SecurityDescriptorBase GetAccessControl(string path, System.Security.AccessControl.AccessControlSections sections)
        {
            return new global::RegistrySecurity.RegistryAccessSecurity(path, sections);
        }

        /// <summary>
        /// True for a path that is null, empty or only white space.
        /// </summary>
        public static bool IsBlank(string path)
        {
            return string.IsNullOrWhiteSpace(path);
        }

        public static void Delete(string path, bool recursive)
        {
            Directory.Delete(path, recursive);
        }

        public static string[] GetDirectories(string path)
        {
            return Directory.GetDirectories(path);
        }

        public static string[] GetFiles(string path)
        {
            return Directory.GetFiles(path);
        }
    }
}
