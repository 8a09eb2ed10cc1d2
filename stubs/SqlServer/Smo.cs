// Stand-in for SQL Server Management Objects (Microsoft.SqlServer.Management.Smo), over the
// SQLite files of SqliteStore: a server's databases, their tables, views and triggers, and their
// scripts.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using SqlServerStandIn;

namespace Microsoft.SqlServer.Management.Smo
{
    public enum DatabaseUserAccess
    {
        Multiple,
        Single,
        Restricted,
    }

    public enum TerminationClause
    {
        FailOnOpenTransactions,
        RollbackTransactionsImmediately,
    }

    public class ScriptingOptions
    {
        public ScriptingOptions()
        {
            ScriptSchema = true;
        }

        public ScriptingOptions(ScriptingOptions other)
        {
            foreach (System.Reflection.PropertyInfo property in typeof(ScriptingOptions).GetProperties())
            {
                property.SetValue(this, property.GetValue(other));
            }
        }

        public bool ScriptSchema { get; set; }

        public bool ScriptData { get; set; }

        public bool ScriptDrops { get; set; }

        public bool IncludeIfNotExists { get; set; }

        public bool Indexes { get; set; }

        public bool Triggers { get; set; }

        public bool DriAll { get; set; }

        public bool NoFileGroup { get; set; }

        public bool SchemaQualifyForeignKeysReferences { get; set; }

        public bool WithDependencies { get; set; }

        public bool DriIncludeSystemNames { get; set; }
    }

    public class Server
    {
        public Server(string connectionString)
        {
            Databases = new DatabaseCollection(SqliteStore.ServerOf(connectionString));
        }

        public DatabaseCollection Databases { get; private set; }
    }

    public class DatabaseCollection
    {
        private readonly string _server;

        internal DatabaseCollection(string server)
        {
            _server = server;
        }

        /// <summary>The database of that name, or null when the server has none.</summary>
        public Database this[string name]
        {
            get
            {
                string file = SqliteStore.FileOf(_server, name);
                return File.Exists(file) ? new Database(name, file) : null;
            }
        }
    }

    /// <summary>
    /// A table, view or trigger of a database, scripted from its CREATE statement.
    /// </summary>
    public class SchemaObject
    {
        internal SchemaObject(string file, string type, string name, string sql)
        {
            File = file;
            Type = type;
            Name = name;
            Sql = sql;
        }

        internal string File { get; private set; }

        internal string Type { get; private set; }

        internal string Sql { get; private set; }

        public string Name { get; private set; }

        public string Schema
        {
            // Fixed to dbo in this stub, unlike SMO, where Schema gives the schema the object
            // actually belongs to.
            get { return "dbo"; }
        }

        public StringCollection Script(ScriptingOptions options)
        {
            StringCollection script = new StringCollection();
            foreach (string line in EnumScript(options))
            {
                script.Add(line);
            }
            return script;
        }

        /// <summary>
        /// The object's drop (ScriptDrops), or its CREATE statement (ScriptSchema), a table's
        /// indexes and triggers (Indexes, Triggers) and rows (ScriptData).
        /// </summary>
        public IEnumerable<string> EnumScript(ScriptingOptions options)
        {
            // Only ScriptDrops, IncludeIfNotExists, ScriptSchema, Indexes, Triggers and ScriptData
            // are read; WithDependencies and the other options change nothing here, unlike SMO,
            // where WithDependencies also scripts the objects this one depends on. The statements
            // are SQLite's own text from sqlite_master, not the Transact-SQL that SMO writes.
            List<string> script = new List<string>();
            if (options.ScriptDrops)
            {
                script.Add("DROP " + Type.ToUpperInvariant() + (options.IncludeIfNotExists ? " IF EXISTS " : " ") + SqliteStore.Quote(Name) + ";");
                return script;
            }
            if (options.ScriptSchema)
            {
                script.Add(Sql + ";");
            }
            if (Type != "table")
            {
                return script;
            }
            if (options.ScriptSchema && options.Indexes)
            {
                AddCreates(script, "index");
            }
            if (options.ScriptData)
            {
                script.AddRange(SqliteStore.Rows(File, Name));
            }
            if (options.ScriptSchema && options.Triggers)
            {
                AddCreates(script, "trigger");
            }
            return script;
        }

        private void AddCreates(List<string> script, string type)
        {
            foreach (SchemaObject item in Database.Read(File, type))
            {
                if (string.Equals(Database.TableOf(File, type, item.Name), Name, StringComparison.OrdinalIgnoreCase))
                {
                    script.Add(item.Sql + ";");
                }
            }
        }
    }

    public class Database
    {
        private readonly string _file;

        internal Database(string name, string file)
        {
            Name = name;
            _file = file;
            UserAccess = DatabaseUserAccess.Multiple;
        }

        public string Name { get; private set; }

        public DatabaseUserAccess UserAccess { get; set; }

        public List<SchemaObject> Tables
        {
            get { return Read(_file, "table"); }
        }

        public List<SchemaObject> Views
        {
            get { return Read(_file, "view"); }
        }

        internal static List<SchemaObject> Read(string file, string type)
        {
            return SqliteStore.Objects(file, type).ConvertAll(o => new SchemaObject(file, type, o.Key, o.Value));
        }

        internal static string TableOf(string file, string type, string name)
        {
            using (System.Data.Common.DbConnection connection = SqliteStore.Open(file))
            using (System.Data.Common.DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT tbl_name FROM sqlite_master WHERE type = @type AND name = @name";
                foreach (KeyValuePair<string, string> value in new Dictionary<string, string> { { "@type", type }, { "@name", name } })
                {
                    System.Data.Common.DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = value.Key;
                    parameter.Value = value.Value;
                    command.Parameters.Add(parameter);
                }
                return command.ExecuteScalar() as string;
            }
        }

        /// <summary>
        /// Applies the user access; its other sessions end with it (a file has none here).
        /// </summary>
        public void Alter(TerminationClause termination)
        {
        }

        public void Drop()
        {
            File.Delete(_file);
        }
    }
}
