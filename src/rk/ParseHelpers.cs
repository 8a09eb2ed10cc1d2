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

        /// <summary>
        /// The connection string with the key set to the value, added when absent.
        /// </summary>
        internal static string SetParameter(string connectionString, string key, string value)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            builder[key] = value;
            return builder.ConnectionString;
        }

        /// <summary>
        /// The connection string as SqlClient's builder takes it: an embedded (SQL CE) database's
        /// string keeps only the keys that builder knows; a server's is taken as written.
        /// </summary>
        internal static string fjg(string connectionString, bool isEmbedded)
        {
            return isEmbedded ? fjk(connectionString) : connectionString;
        }

        /// <summary>
        /// The connection string less the keys SqlClient's builder does not know (those of a
        /// SQL CE file, such as Max Database Size or Version).
        /// </summary>
        internal static string fjk(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            System.Data.SqlClient.SqlConnectionStringBuilder known = new System.Data.SqlClient.SqlConnectionStringBuilder();
            foreach (string key in new System.Collections.ArrayList(builder.Keys))
            {
                if (!known.ContainsKey(key))
                {
                    builder.Remove(key);
                }
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// The connection string with the value of the key (its password) as the program uses it.
        /// The program keeps no password in an encrypted form, so the value stays as written; a
        /// text that is not a connection string throws.
        /// </summary>
        internal static string DecryptValue(string connectionString, string key)
        {
            try
            {
                new DbConnectionStringBuilder().ConnectionString = connectionString;
            }
            catch (ArgumentException e)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(e, Deployment.Resources.StringResources.InvalidConnectionString, connectionString);
            }
            return connectionString;
        }
    }
}
