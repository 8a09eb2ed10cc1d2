/*
 * Names four package XML files. ParametersFile and ManifestFile repeat values held in
 * ArchiveFileNames, so editing one copy leaves the other unchanged.
 */
using System.Security;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;

namespace Constants.PackageFiles
{
    internal static class PackageFileNames
    {
        internal const string ParametersFile = "parameters.xml";
        internal const string ManifestFile = "manifest.xml";
        internal const string LastValuesUsedFile = "lastValuesUsed.xml";
        internal const string SkipDirectivesFile = "skipDirectives.xml";
    }
}
