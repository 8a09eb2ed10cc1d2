using System.ComponentModel;

namespace rv
{
    /// <summary>
    /// Stand-in for the Windows credential store, which this machine lacks: it holds no targets,
    /// so every lookup reports the target as not found (ERROR_NOT_FOUND).
    /// </summary>
    internal static class CredentialStore
    {
        private const int ErrorNotFound = 1168;

        internal static void ReadTarget(string target, out string localPath, out string remotePath)
        {
            throw new Win32Exception(ErrorNotFound);
        }
    }
}
