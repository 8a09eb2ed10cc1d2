using System.Diagnostics;
using System.Security.AccessControl;

namespace Deployment.Security
{
    /// <summary>
    /// A user's access to a file or folder off Windows, where .NET's ACL classes do not work: a
    /// POSIX ACL entry written with setfacl (Debian's acl package). The rights become r, w and x
    /// (ReadData, WriteData, ExecuteFile); an inherited rule (a folder's) is also written as the
    /// folder's default entry, which new files and folders below take.
    /// </summary>
    internal static class PosixAcl
    {
        internal static string ToPermissions(FileSystemRights rights)
        {
            return string.Concat((rights & FileSystemRights.ReadData) != 0 ? "r" : "-",
                (rights & FileSystemRights.WriteData) != 0 ? "w" : "-",
                (rights & FileSystemRights.ExecuteFile) != 0 ? "x" : "-");
        }

        /// <summary>
        /// Removes the user's entries (and default entries), then, for rights other than none,
        /// gives the user those rights.
        /// </summary>
        internal static void SetAccess(string path, string user, FileSystemRights rights, InheritanceFlags inheritance)
        {
            // An account written DOMAIN\name is the local user name.
            user = user.Substring(user.LastIndexOf('\\') + 1);
            bool inherit = inheritance != InheritanceFlags.None;
            Run("-x", "u:" + user + (inherit ? ",d:u:" + user : string.Empty), path);
            if (rights != 0)
            {
                string entry = "u:" + user + ":" + ToPermissions(rights);
                Run("-m", entry + (inherit ? ",d:" + entry : string.Empty), path);
            }
        }

        private static void Run(string option, string entries, string path)
        {
            ProcessStartInfo start = new ProcessStartInfo("setfacl", option + " \"" + entries + "\" \"" + path + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            using (Process setfacl = Process.Start(start))
            {
                string error = setfacl.StandardError.ReadToEnd();
                setfacl.WaitForExit();
                if (setfacl.ExitCode != 0)
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(error.Trim());
                }
            }
        }
    }
}
