// Stand-in for SQL Server itself, under the SMO and DacFx stand-ins: a database is a SQLite file,
// <root>/<Data Source>/<Initial Catalog>.db, the root the environment variable
// SQLSERVER_STANDIN_ROOT names (else the folder sqlserver in the temp folder). A database's
// script is its SQLite DDL and its rows as INSERT statements, in batches a GO line separates.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace SqlServerStandIn
{
    internal static class SqliteStore
    {
        internal const string Separator = "GO";
        private const string SqliteFactoryType = "Mono.Data.Sqlite.SqliteFactory, Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";

        internal static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_ROOT");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "sqlserver") : root;
            }
        }

        internal static string ServerOf(string connectionString)
        {
            return Value(connectionString, "Data Source", "Server") ?? "local";
        }

        internal static string DatabaseOf(string connectionString)
        {
            return Value(connectionString, "Initial Catalog", "Database");
        }

        private static string Value(string connectionString, string key, string otherKey)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object value;
            // Only Data Source or Server, and Initial Catalog or Database, are looked for, unlike
            // SqlClient, which also takes Address, Addr and Network Address for the server.
            if (builder.TryGetValue(key, out value) || builder.TryGetValue(otherKey, out value))
            {
                return value.ToString();
            }
            return null;
        }

        internal static string FileOf(string server, string database)
        {
            return Path.Combine(Path.Combine(Root, server), database + ".db");
        }

        /// <summary>
        /// An open connection to the database file, made (with its folder) when missing.
        /// </summary>
        internal static DbConnection Open(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            DbProviderFactory factory = (DbProviderFactory)Type.GetType(SqliteFactoryType, true).GetField("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = "Data Source=" + file + ";Version=3";
            connection.Open();
            return connection;
        }

        /// <summary>
        /// The user objects of the database of that type (table, view, trigger, index): name and
        /// its CREATE statement, in the order they were made.
        /// </summary>
        internal static List<KeyValuePair<string, string>> Objects(string file, string type)
        {
            List<KeyValuePair<string, string>> objects = new List<KeyValuePair<string, string>>();
            using (DbConnection connection = Open(file))
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT name, sql FROM sqlite_master WHERE type = @type AND sql IS NOT NULL AND name NOT LIKE 'sqlite_%' ORDER BY rowid";
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@type";
                parameter.Value = type;
                command.Parameters.Add(parameter);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        objects.Add(new KeyValuePair<string, string>(reader.GetString(0), reader.GetString(1)));
                    }
                }
            }
            return objects;
        }

        internal static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The table's rows as INSERT statements.
        /// </summary>
        internal static IEnumerable<string> Rows(string file, string table)
        {
            List<string> rows = new List<string>();
            using (DbConnection connection = Open(file))
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT * FROM " + Quote(table);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string[] values = new string[reader.FieldCount];
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = Literal(reader.GetValue(i));
                        }
                        rows.Add("INSERT INTO " + Quote(table) + " VALUES(" + string.Join(",", values) + ");");
                    }
                }
            }
            return rows;
        }

        private static string Literal(object value)
        {
            if (value == null || value is DBNull)
            {
                return "NULL";
            }
            byte[] bytes = value as byte[];
            if (bytes != null)
            {
                return "X'" + BitConverter.ToString(bytes).Replace("-", string.Empty) + "'";
            }
            if (value is string || value is DateTime || value is Guid)
            {
                return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The whole database as a script: tables with (for data) their rows, then indexes, views
        /// and triggers; with drops, each table's drop first.
        /// </summary>
        internal static List<string> Script(string file, bool schema, bool data, bool drops, ICollection<string> dataTables)
        {
            List<string> script = new List<string>();
            foreach (KeyValuePair<string, string> table in Objects(file, "table"))
            {
                if (drops)
                {
                    script.Add("DROP TABLE IF EXISTS " + Quote(table.Key) + ";");
                }
                if (schema)
                {
                    script.Add(table.Value + ";");
                }
                if (data && (dataTables == null || dataTables.Contains(table.Key)))
                {
                    script.AddRange(Rows(file, table.Key));
                }
            }
            if (schema)
            {
                foreach (string type in new string[] { "index", "view", "trigger" })
                {
                    foreach (KeyValuePair<string, string> item in Objects(file, type))
                    {
                        script.Add(item.Value + ";");
                    }
                }
            }
            return script;
        }

        /// <summary>
        /// Runs a script into the database file: its batches, split on GO lines, in one
        /// transaction or (transacted false) as the script itself says.
        /// </summary>
        internal static void Run(string file, string script, bool transacted)
        {
            using (DbConnection connection = Open(file))
            using (DbTransaction transaction = transacted ? connection.BeginTransaction() : null)
            {
                foreach (string batch in Batches(script))
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = batch;
                        command.ExecuteNonQuery();
                    }
                }
                if (transaction != null)
                {
                    transaction.Commit();
                }
            }
        }

        internal static IEnumerable<string> Batches(string script)
        {
            StringBuilder batch = new StringBuilder();
            foreach (string line in script.Replace("\r\n", "\n").Split('\n'))
            {
                // Only a line holding GO alone, in any case and with any surrounding blanks, ends
                // a batch; unlike sqlcmd, a count after it, as in GO 2, is not understood, and
                // that line stays in the batch as text.
                if (string.Equals(line.Trim(), Separator, StringComparison.OrdinalIgnoreCase))
                {
                    if (batch.ToString().Trim().Length > 0)
                    {
                        yield return batch.ToString();
                    }
                    batch.Length = 0;
                }
                else
                {
                    batch.Append(line).Append('\n');
                }
            }
            if (batch.ToString().Trim().Length > 0)
            {
                yield return batch.ToString();
            }
        }

        internal static string Join(IEnumerable<string> statements)
        {
            StringBuilder script = new StringBuilder();
            foreach (string statement in statements)
            {
                script.Append(statement).Append('\n').Append(Separator).Append('\n');
            }
            return script.ToString();
        }
    }
}
