using System.Data.Common;

namespace SqlEscaping
{
    /// <summary>
    /// Puts a connection string that a database parameter entry matches into one canonical
    /// form, so equal connection strings written differently give one pattern.
    /// </summary>
    internal static class SqlScriptEscaper
    {
        /// <summary>
        /// The connection string with its keys and values written the one way; a value that is not
        /// a connection string throws ArgumentException.
        /// </summary>
        internal static string Escape(string value)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = value;
            return builder.ConnectionString;
        }

        /// <summary>
        /// A full SQL connection string in SqlClient's own form (its keys' canonical names); one
        /// SqlClient does not take throws ArgumentException.
        /// </summary>
        internal static string EscapeSql(string value)
        {
            return new System.Data.SqlClient.SqlConnectionStringBuilder(value).ConnectionString;
        }
    }
}
