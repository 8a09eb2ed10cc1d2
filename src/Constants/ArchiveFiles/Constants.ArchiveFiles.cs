/*
 * Holds five XML file names as compile-time constants, so every caller uses the same spelling for
 * each name.
 */
namespace Constants.ArchiveFiles
{
    internal static class ArchiveFileNames
    {
        internal const string ParametersFile = "parameters.xml";
        internal const string ManifestFile = "manifest.xml";
        internal const string ManifestV2File = "manifest_v2.xml";
        internal const string ArchiveFile = "archive.xml";
        internal const string SystemInfoFile = "systemInfo.xml";
    }
}
