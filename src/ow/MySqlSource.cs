using System;
using System.Data.Common;
using System.IO;
using ConnectionStrings2;
using Database;
using Deployment.Session;
using nb;
using pe;
using Providers4;

namespace ow
{
    /// <summary>
    /// A MySQL database (dbMySql): its source is the script the mysqldump tool writes, its
    /// destination is made when missing and runs the script given it.
    /// </summary>
    internal class MySqlSource : xp.SqliteProviderBase
    {
        internal const string MySqlProviderName = "dbMySql";

        internal MySqlSource(ProviderInfo info, DeploymentContext context)
            : base(info, context)
        {
        }

        public override string CacheKey
        {
            get { return MySqlProviderName; }
        }

        /// <summary>
        /// The key path is the connection string less its passwords.
        /// </summary>
        public override AttributeData CreateKeyAttributeData()
        {
            string path = ConnectionStringHelper.StripPasswords(DatabaseInfo.ConnectionStringBuilder);
            Info.Native.Path = path;
            return new AttributeData("path", path, AttributeKind.String);
        }

        /// <summary>
        /// Without a commandDelimiter setting the script is run a statement group at a time.
        /// </summary>
        protected override string CommandDelimiter
        {
            get { return Info.Target.GetSettingValue<string>("commandDelimiter", App.Sql.CommandDelimiterSetting.StatementDelimiter); }
        }

        /// <summary>
        /// The registry's MySqlDumpPath, else mysqldump found on the PATH (mysqldump.exe on
        /// Windows).
        /// </summary>
        protected override string ExecutableName
        {
            get
            {
                string path = a.ConnectionLimits.MySqlDumpPath;
                if (!string.IsNullOrEmpty(path))
                {
                    return Environment.ExpandEnvironmentVariables(path);
                }
                string name = jc.RuntimeContext.IsNonWindowsPlatform ? "mysqldump" : "mysqldump.exe";
                foreach (string folder in (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(System.IO.Path.PathSeparator))
                {
                    if (folder.Length > 0 && File.Exists(System.IO.Path.Combine(folder, name)))
                    {
                        return System.IO.Path.Combine(folder, name);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// mysqldump writes the database's tables (includeSchema=false: their rows alone) and rows
        /// (includeData=false: their schema alone) into the file. The server and credentials go
        /// to it in an option file of its own, deleted afterwards, so the password is on no
        /// command line.
        /// </summary>
        internal override void RunExecutable(string arguments)
        {
            DbConnectionStringBuilder builder = DatabaseInfo.ConnectionStringBuilder;
            string optionFile = System.IO.Path.GetTempFileName();
            try
            {
                File.WriteAllLines(optionFile, new string[]
                {
                    "[client]",
                    "host=\"" + Value(builder, "Server") + "\"",
                    "port=" + Value(builder, "Port"),
                    "user=\"" + Value(builder, "User Id") + "\"",
                    "password=\"" + Value(builder, "Password") + "\""
                });
                string options = string.Join(" ",
                    "--defaults-extra-file=" + ConnectionStringHelper.WrapInDoubleQuotes(optionFile),
                    "--protocol=TCP",
                    GetData ? string.Empty : "--no-data",
                    Info.Target.GetSettingValue<string>("includeSchema", "true").Equals("false", StringComparison.OrdinalIgnoreCase) ? "--no-create-info" : string.Empty,
                    "--result-file=" + ConnectionStringHelper.WrapInDoubleQuotes(arguments),
                    ConnectionStringHelper.WrapInDoubleQuotes(DatabaseInfo.DatabaseName));
                ExecuteTool(ExecutableName, options, options);
            }
            finally
            {
                File.Delete(optionFile);
            }
        }

        private static string Value(DbConnectionStringBuilder builder, string key)
        {
            object value;
            return builder.TryGetValue(key, out value) && value != null ? value.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"") : string.Empty;
        }

        protected override DatabaseCreator GetDBInfo(string connectionString)
        {
            return new MySqlProviders3.MySqlDatabaseProvider(connectionString);
        }

        protected override void HandleInvalidUsage()
        {
            ReportInsufficientArguments();
        }
    }
}
