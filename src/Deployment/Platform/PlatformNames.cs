/*
 * Holds the folder names shared across the platform code, plus a list of the three architecture
 * and extensibility folders.
 */
namespace Deployment.Platform
{
    internal static class PlatformNames
    {
        internal const string X86Folder = "x86";
        internal const string X64Folder = "x64";
        internal const string ExtensibilityFolder = "Extensibility";

        internal const string DataCacheFolder = "dorvodex\\Datacache";

        internal static string[] Folders
        {
            get
            {
                return folders;
            }
        }

        /// <summary>
        /// This list repeats the first three constant values but leaves out DataCacheFolder.
        /// </summary>
        private static string[] folders = new[] {"x86", "x64", "Extensibility"};
    }
}
