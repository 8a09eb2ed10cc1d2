/*
 * Lists the entries an assembly enumerator yields for one assembly name. Each entry is returned
 * either as the enumerator's display name or as the full name read from a per-entry cache info
 * object.
 */
using System;
using System.Collections.Generic;
using App.Assemblies;
using AssemblyCache;

namespace Deployment.Assemblies
{
    internal static class AssemblyTypeLister
    {
        public static List<string> GetTypeNames(string assemblyName)
        {
            // Defaults to full names.
            return GetTypeNames(assemblyName, true);
        }

        public static List<string> GetTypeNames(string assemblyName, bool includeFullName)
        {
            // Both null and empty names raise ArgumentNullException.
            if (string.IsNullOrEmpty(assemblyName))
            {
                throw new ArgumentNullException("assemblyName");
            }

            List<string> names = new List<string>();
            using (AssemblyEnumerator enumerator = new AssemblyEnumerator(assemblyName))
            {
                while (enumerator.AdvanceAssembly())
                {
                    if (includeFullName)
                    {
                        // Each cache info object is opened with the requested name and the entry's
                        // display name, then disposed as soon as FullName is read.
                        using (AssemblyCacheInfo info = new AssemblyCacheInfo(assemblyName, enumerator.DisplayName))
                        {
                            names.Add(info.FullName);
                        }
                    }
                    else
                    {
                        names.Add(enumerator.DisplayName);
                    }
                }
            }
            // Returns an empty list when the enumerator yields no entries.
            return names;
        }
    }
}
