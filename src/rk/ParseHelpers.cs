using System;
using System.Data.Common;

namespace rk
{
    /// <summary>
    /// Comparisons of connection strings, the paths of the database providers.
    /// </summary>
    internal static class ParseHelpers
    {
        /// <summary>
        /// True when every key of pattern is in connectionString with the same value; keys match
        /// without regard to case, values as written. A text that is not a connection string
        /// matches nothing.
        /// </summary>
        internal static bool ConnectionStringMatches(string pattern, string connectionString)
        {
            DbConnectionStringBuilder patternBuilder = new DbConnectionStringBuilder();
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            try
            {
                patternBuilder.ConnectionString = pattern;
                builder.ConnectionString = connectionString;
            }
            catch (ArgumentException)
            {
                return false;
            }
            foreach (string key in patternBuilder.Keys)
            {
                object value;
                if (!builder.TryGetValue(key, out value) || !string.Equals(Convert.ToString(patternBuilder[key]), Convert.ToString(value), StringComparison.Ordinal))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
