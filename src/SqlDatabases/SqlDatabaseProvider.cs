/*
 * Database creator for either SQL Server or an embedded database, chosen by the isEmbedded flag.
 * The constructor parses and stores the connection string. GetConnection delegates to
 * Stubs.StubMethods.OpenConnection for embedded databases and otherwise returns a new
 * SqlConnection. CreateDatabase runs a sys.databases existence query and runs the CREATE DATABASE
 * script only when that query returns nothing; for embedded databases both texts are empty. All
 * parsing goes through BuildConnectionString, which converts to SqlClient form, turns pooling off
 * for server connections, caps the connect timeout and wraps format errors in a DeployException.
 */
namespace SqlDatabases
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.SqlClient;
    using Deployment.Resources;

    internal class SqlDatabaseProvider : Database.DatabaseCreator
    {
        private bool _isEmbedded;

        public SqlDatabaseProvider(string connectionString, bool isEmbedded)
        {
            _isEmbedded = isEmbedded;
            // The constructor's parse reports failures with the absolute-path message. GetDatabase
            // reparses with the plain invalid-string message.
            SetConnectionStringBuilder(ParseConnectionString(connectionString));
        }

        private DbConnection OpenEmbeddedConnection(string connectionString)
        {
            return Stubs.StubMethods.OpenConnection(connectionString);
        }

        protected override DbConnection GetConnection(string connectionString)
        {
            if (IsEmbedded)
            {
                return OpenEmbeddedConnection(connectionString);
            }
            return new SqlConnection(connectionString);
        }

        public DbConnectionStringBuilder ParseConnectionString(string connectionString)
        {
            return BuildConnectionString(connectionString, StringResources.InvalidConnectionStringOrAbsolutePath);
        }

        protected override string GetDatabase()
        {
            SqlConnectionStringBuilder builder = BuildConnectionString(ConnectionString, StringResources.InvalidConnectionString);
            string database;
            if (IsEmbedded)
            {
                // Embedded databases are named by DataSource. Otherwise Initial Catalog is used,
                // falling back to AttachDBFilename when the catalog is empty. For example, "Data
                // Source=.;Initial Catalog=Shop" gives "Shop".
                database = builder.DataSource;
            }
            else if (string.IsNullOrEmpty(builder.InitialCatalog))
            {
                database = builder.AttachDBFilename;
            }
            else
            {
                database = builder.InitialCatalog;
            }
            return database;
        }

        protected override string GetCreateScript()
        {
            string script = string.Empty;
            if (!IsEmbedded)
            {
                // The name is bracket-quoted. For example, "My]Db" becomes "[My]]Db]".
                script = an.StringFormatter.FormatInvariant("CREATE DATABASE {0}", new object[] { QuoteIdentifier(DatabaseName) });
            }
            return script;
        }

        internal string GetDatabaseExistsQuery()
        {
            if (!IsEmbedded)
            {
                // The N prefix makes the quoted name a Unicode literal. For example, "O'Neil"
                // becomes N'O''Neil'.
                return an.StringFormatter.FormatInvariant("SELECT '*' FROM sys.databases WHERE name = N{0}", new object[] { QuoteLiteral(DatabaseName) });
            }
            return string.Empty;
        }

        protected override void CreateDatabase(DbCommand command)
        {
            command.CommandText = GetDatabaseExistsQuery();
            // ExecuteScalar returns null when the query yields no rows, which is the only case
            // where the create script runs.
            if (command.ExecuteScalar() == null)
            {
                command.CommandText = GetCreateScript();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Strips one surrounding bracket pair if present, doubles any "]", then re-wraps. So
        /// "[Sales]" stays "[Sales]" and "a]b" becomes "[a]]b]". The length check keeps a lone "["
        /// from being stripped.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            string inner = name;
            if (inner.Length >= 2 && inner.StartsWith("[", StringComparison.Ordinal) && inner.EndsWith("]", StringComparison.Ordinal))
            {
                inner = inner.Substring(1, inner.Length - 2);
            }
            return "[" + inner.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Same scheme with single quotes. "'Shop'" stays "'Shop'" and "O'Neil" becomes
        /// "'O''Neil'".
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            string inner = value;
            if (inner.Length >= 2 && inner.StartsWith("'", StringComparison.Ordinal) && inner.EndsWith("'", StringComparison.Ordinal))
            {
                inner = inner.Substring(1, inner.Length - 2);
            }
            return "'" + inner.Replace("'", "''") + "'";
        }

        private SqlConnectionStringBuilder BuildConnectionString(string connectionString, string errorFormat)
        {
            // Null or empty input fails before any parsing, with the caller's message format used
            // for the details.
            if (string.IsNullOrEmpty(connectionString))
            {
                string details = an.StringFormatter.Format(errorFormat, new object[] { connectionString });
                throw new zg.DeployException(Keys.KeyCode.InvalidConnectionString, StringResources.ERROR_INVALID_CONNECTION_STRING + " https://go.microsoft.com/fwlink/?LinkId=178036", details);
            }

            try
            {
                connectionString = rk.ParseHelpers.ToSqlClientConnectionString(connectionString, IsEmbedded);
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                if (!IsEmbedded)
                {
                    // Pooling is forced off only for server connections. Embedded strings keep
                    // their own setting.
                    builder.Pooling = false;
                }
                // The connect timeout is capped at a.ConnectionLimits.ConnectionTimeout.
                if (builder.ConnectTimeout > a.ConnectionLimits.ConnectionTimeout)
                {
                    builder.ConnectTimeout = (int)a.ConnectionLimits.ConnectionTimeout;
                }
                return builder;
            }
            catch (Exception exception)
            {
                // Only format, missing-key and argument errors are wrapped. The details show the
                // converted string if the builder threw, or the original if conversion itself
                // threw. Any other exception is rethrown unchanged.
                if (exception is FormatException || exception is KeyNotFoundException || exception is ArgumentException)
                {
                    string message = StringResources.ERROR_INVALID_CONNECTION_STRING + " https://go.microsoft.com/fwlink/?LinkId=178036";
                    string details = an.StringFormatter.Format(errorFormat, new object[] { connectionString });
                    throw new zg.DeployException(exception, Keys.KeyCode.InvalidConnectionString, message, details);
                }
                throw;
            }
        }

        public static bool IsSqlCeFile(string connectionString)
        {
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(rk.ParseHelpers.RemoveUnknownKeys(connectionString));
                // True only when no attach file, catalog, user id or integrated security is given
                // and the data source is a fully qualified path or ends in ".sdf". For example,
                // "Data Source=app.sdf" qualifies. Any exception yields false.
                if (string.IsNullOrEmpty(builder.AttachDBFilename) && string.IsNullOrEmpty(builder.InitialCatalog) && string.IsNullOrEmpty(builder.UserID) && !builder.IntegratedSecurity)
                {
                    if (Paths2.PathHelper.IsFullyQualified(builder.DataSource) || builder.DataSource.EndsWith(".sdf", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        public static bool HasDataSource(string connectionString)
        {
            try
            {
                // Only FormatException and ArgumentException are treated as "no data source".
                // Other exceptions propagate to the caller.
                if (!string.IsNullOrEmpty(new SqlConnectionStringBuilder(rk.ParseHelpers.RemoveUnknownKeys(connectionString)).DataSource))
                {
                    return true;
                }
            }
            catch (FormatException)
            {
            }
            catch (ArgumentException)
            {
            }
            return false;
        }

        public bool IsEmbedded
        {
            get { return _isEmbedded; }
        }
    }
}
