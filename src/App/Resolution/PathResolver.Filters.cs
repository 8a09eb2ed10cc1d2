using System.Collections.Generic;
using Deployment.SyncParameters;
using SyncRules;

namespace App.Resolution
{
    /// <summary>
    /// Building the resolvers of a list of parameters.
    /// </summary>
    internal partial class PathResolver
    {
        /// <summary>
        /// One resolver per entry of each parameter, in parameter then entry order: it carries the
        /// parameter's name, the entry's place among the parameter's entries (from 1), the entry
        /// and the parameter's value. Sorted lists are ordered by CompareFilters.
        /// </summary>
        private static List<PathResolver> CreateFilters(IEnumerable<SyncParameter> rules, bool sorted)
        {
            List<PathResolver> resolvers = new List<PathResolver>();
            if (rules == null)
            {
                return resolvers;
            }
            foreach (SyncParameter parameter in rules)
            {
                int entryNumber = 0;
                foreach (SyncRule entry in parameter.Entries)
                {
                    entryNumber++;
                    resolvers.Add(new PathResolver(parameter.Name, entryNumber, entry, parameter.Value));
                }
            }
            if (sorted)
            {
                resolvers.Sort(CompareFilters);
            }
            return resolvers;
        }
    }
}
