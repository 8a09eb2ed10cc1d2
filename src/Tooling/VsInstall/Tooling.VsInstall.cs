/*
 * An interface with two lookups: directory lists by version and prerelease choice, and a
 * NamedEntry search by name, folder and pattern.
 */
using System.Collections.Generic;

namespace Tooling.VsInstall
{
    interface DacResolverBase
    {
        List<string> GetVsInstallDirectories(string version, bool includePrerelease);
        NamedEntries.NamedEntry FindHighestSqlAssemblyFromFileSystem(NamedEntries.NamedEntry current, string assemblyName, string subFolder, string searchPattern);
    }
}
