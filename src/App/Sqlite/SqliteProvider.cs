/*
 * Treats a SQLite database as a deployment source. It identifies itself by a key attribute holding
 * the database path with passwords removed, and it exports the schema alone, or a full dump, by
 * running the SQLite command-line tool with a generated init script. When there is no package it
 * adds failIfMissing to the connection string. It also reports invalid usage differently depending
 * on whether a package is present.
 */
using System;
using System.IO;
using ConnectionStrings2;
using Database;
using Deployment.Session;
using Providers4;
using nb;
using pe;

namespace App.Sqlite
{
    // SQLite DB Provider
    internal class SqliteProvider : xp.SqliteProviderBase
    {
        internal const string SqliteProviderName = "dbSqlite";
        internal const string PathAttributeName = "path";

        #region Contructor
        internal SqliteProvider(ProviderInfo instance, DeploymentContext syncContext)
            : base(instance, syncContext)
        {
        }
        #endregion

        // Key to identify this is a SQLite source provider
        public override string CacheKey
        {
            get { return SqliteProviderName; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            string dbFilePath;

            try
            {
                // If building the creator throws a DeploymentException, the raw DatabasePath is
                // used instead; other exceptions propagate. The chosen value is stored on
                // Info.Native.Path and also returned as the "path" key attribute.
                dbFilePath = ConnectionStringHelper.StripPasswords(new un.SqliteDatabaseCreator(DatabasePath).ConnectionStringBuilder);
            }
            catch (Microsoft.Web.Deployment.DeploymentException)
            {
                dbFilePath = DatabasePath;
            }

            Info.Native.Path = dbFilePath;

            return new AttributeData(PathAttributeName, dbFilePath, AttributeKind.String);
        }

        protected override string CommandDelimiter
        {
            get
            {
                // A commandDelimiter setting on the target overrides the default "END;".
                return Info.Target.GetSettingValue<string>("commandDelimiter", "END;");
            }
        }

        protected override String ExecutableName
        {
            get { return abe.SqliteTool.QueryToolName; }
        }

        internal override void RunExecutable(string arguments)
        {
            // Convert the database to either schema or data in a import/export command file which can be loaded on the destination.
            string m_importfile = DatabaseInfo.DatabaseName;

            string tempfile = System.IO.Path.GetTempFileName();
            try
            {
                // ".dump" writes schema and data; ".schema" writes table definitions only.
                string getArgument = (GetData) ? ".dump" : ".schema";
                // The tool gets -init with the temporary script, then the quoted database name,
                // then ".exit". For example, with arguments "out.sql" and GetData true, the
                // script's two lines are ".output 'out.sql'" and ".dump", so the output goes to
                // out.sql.
                string commandfile_args = String.Join(" ",
                    "-init",
                    ConnectionStringHelper.WrapInDoubleQuotes(tempfile),
                    ConnectionStringHelper.WrapInDoubleQuotes(m_importfile),
                    ".exit");

                // specify where the output goes.
                File.WriteAllLines(tempfile, new string[] { string.Join(" ", ".output", ConnectionStringHelper.WrapInSingleQuotes(arguments)), getArgument });

                // run sqlite
                ExecuteTool(ExecutableName, commandfile_args, commandfile_args);
            }
            finally
            {
                // Deleted even when the tool fails; GetTempFileName had already created the file
                // before it was filled in.
                File.Delete(tempfile);
            }
        }

        protected override DatabaseCreator GetDBInfo(string connectionstring)
        {
            // Only without a package is failIfMissing set to true on the connection string; with a
            // package the string is used unchanged.
            string tempConnectionString = (!Context.HasPackage) ?
                rk.ParseHelpers.SetParameter(connectionstring, "failIfMissing", "true"):
                connectionstring;

            return new un.SqliteDatabaseCreator(tempConnectionString);
        }
            
        protected override void HandleInvalidUsage()
        {
            // With a package the missing connection string is reported; otherwise insufficient
            // arguments are reported.
            if (Context.HasPackage)
            {
                abe.SqliteTool.ReportMissingConnectionString();
            }
            else
            {
                ReportInsufficientArguments();
            }
        }
    }
}
