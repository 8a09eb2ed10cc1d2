/*
 * Runs dbDacFx and dbFullSql syncs through the engine with SQLSERVER_STANDIN_ROOT set to a unique
 * root per instance, then reads the databases back with DatabaseJobTests.Sqlite. The constructor
 * makes the root, sets the variable, writes the framework install value to the registry and builds
 * a.dacpac as a zip of model.sql, one table plus one row, and objects.txt naming that table. A
 * database named by Initial Catalog on Data Source local is the file local/<name>.db under the
 * root, which Database builds. Dispose clears the variable and deletes the root.
 */
using System;
using System.IO;
using System.IO.Compression;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The SQL Server jobs through Main, over the SQL Server stand-in (a database is a SQLite file
    /// under SQLSERVER_STANDIN_ROOT): dbDacFx's .dacpac (the DacFx stand-in's form: a zip of
    /// model.sql and objects.txt) deployed into a database, its deploy script, a .dacpac copied onto
    /// another; dbFullSql's server database scripted through SMO.
    /// </summary>
    [Collection("Registry")]
    public class SqlServerJobTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));
        private readonly string _dacpac;

        public SqlServerJobTests()
        {
            Directory.CreateDirectory(_root);
            // Set before any run, so every database the engine makes lands under this root.
            Environment.SetEnvironmentVariable("SQLSERVER_STANDIN_ROOT", _root);
            // Mono's registry lacks the framework's install value that dbDacFx checks.
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                // An int value is stored as a DWORD of 1.
                key.SetValue("Install", 1);
            }
            _dacpac = Path.Combine(_root, "a.dacpac");
            // The archive owns the new file stream; disposing it writes the zip directory and
            // closes the file, so the using block must end before the file is read.
            using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(File.Create(_dacpac), ZipArchiveMode.Create))
            {
                // Statements end with GO lines, and the doubled quote in 'it''s' stores the text
                // it's.
                Write(zip, "model.sql", "CREATE TABLE t(id integer primary key, n text);\nGO\nINSERT INTO \"t\" VALUES(1,'it''s');\nGO\n");
                // A tab separates the object kind from its name.
                Write(zip, "objects.txt", "table\tt\n");
            }
        }

        private static void Write(System.IO.Compression.ZipArchive zip, string name, string text)
        {
            // Disposing the writer closes the entry stream; in Create mode only one entry can be
            // open at a time, so it must close before the next is made.
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open()))
            {
                writer.Write(text);
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SQLSERVER_STANDIN_ROOT", null);
            Directory.Delete(_root, true);
        }

        private string Database(string name)
        {
            // For example, Database("b") gives <root>/local/b.db, matching Initial Catalog=b on
            // Data Source local.
            return Path.Combine(_root, "local", name + ".db");
        }

        [Fact]
        public void DbDacFxDeploysADacpacIntoADatabase()
        {
            EngineTests.Run(0, "-verb:sync", "-source:dbDacFx=" + _dacpac, "-dest:dbDacFx=Data Source=local;Initial Catalog=b;Connect Timeout=1");
            // The expected text is the one row, id 1 and n it's, as the Sqlite helper prints it.
            Assert.Equal("1|it's\n", DatabaseJobTests.Sqlite(Database("b"), "select * from t"));
        }

        [Fact]
        public void GenerateDeployScriptTracesTheScriptAndLeavesTheDatabase()
        {
            // dacpacAction comes after a comma following the connection string; the script appears
            // in the output and c.db is never made.
            string output = EngineTests.Run(0, "-verb:sync", "-source:dbDacFx=" + _dacpac, "-dest:dbDacFx=Data Source=local;Initial Catalog=c;Connect Timeout=1,dacpacAction=GenerateDeployScript");
            Assert.Contains("CREATE TABLE t(id integer primary key, n text);", output);
            Assert.False(File.Exists(Database("c")));
        }

        /// <summary>
        /// With a DacFx limit in the registry the deploy runs in dorvodex itself, out of process
        /// (under Mono), whose serialized output the parent reads; the registry is read once a run,
        /// so the run is a process of its own too.
        /// </summary>
        [Fact]
        public void WithADacFxLimitTheDeployRunsOutOfProcess()
        {
            // The program's folder becomes InstallPath, so the child run finds dorvodex there.
            string program = typeof(DorvoDex.Program).Assembly.Location;
            const string KeyPath = @"Software\Microsoft\IIS Extensions\DorvoDex\3";
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                key.SetValue("InstallPath", Path.GetDirectoryName(program));
                // An int, so stored as a DWORD of 50.
                key.SetValue("MaxDacFxCpuPercentLimit", 50);
                // Flush pushes the values out before the child, which reads the registry on its
                // own, starts.
                key.Flush();
                try
                {
                    // Each argument is quoted, since the source and dest specs hold spaces and
                    // semicolons.
                    System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + program + "\" -verb:sync \"-source:dbDacFx=" + _dacpac + "\" \"-dest:dbDacFx=Data Source=local;Initial Catalog=o;Connect Timeout=1\"") { UseShellExecute = false, RedirectStandardOutput = true };
                    using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(start))
                    {
                        // Output is read to the end before waiting, so a full pipe can't stall the
                        // child.
                        string output = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                        Assert.Equal(0, process.ExitCode);
                        // The parent's three adds and the child's, merged.
                        Assert.Contains("objectsAdded=\"12\"", output);
                    }
                }
                finally
                {
                    Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
                }
            }
            // The child inherits SQLSERVER_STANDIN_ROOT, so database o lands under this instance's
            // root.
            Assert.Equal("1|it's\n", DatabaseJobTests.Sqlite(Database("o"), "select * from t"));
        }

        [Fact]
        public void ADacpacTargetIsOverwritten()
        {
            string target = Path.Combine(_root, "b.dacpac");
            // The old text must be replaced; the byte-for-byte match shows the target became a
            // plain copy of a.dacpac.
            File.WriteAllText(target, "old");
            EngineTests.Run(0, "-verb:sync", "-source:dbDacFx=" + _dacpac, "-dest:dbDacFx=" + target);
            Assert.Equal(File.ReadAllBytes(_dacpac), File.ReadAllBytes(target));
        }

        [Fact]
        public void DbFullSqlScriptsAServerDatabaseThroughSmo()
        {
            // The local folder must exist before Sqlite makes a.db in it.
            Directory.CreateDirectory(Path.Combine(_root, "local"));
            // An integer primary key fills id with 1 here, which is why the script expects
            // VALUES(1,'it''s').
            DatabaseJobTests.Sqlite(Database("a"), "create table t(id integer primary key, n text); insert into t(n) values('it''s'); create view v as select n from t;");
            string script = Path.Combine(_root, "a.sql");
            EngineTests.Run(0, "-verb:sync", "-source:dbFullSql=Data Source=local;Initial Catalog=a", "-dest:dbFullSql=" + script);
            // Line endings are normalized so the comparison holds whatever Environment.NewLine is.
            Assert.Equal("CREATE TABLE t(id integer primary key, n text);\nGO\nINSERT INTO \"t\" VALUES(1,'it''s');\nGO\nCREATE VIEW v as select n from t;\nGO\n",
                File.ReadAllText(script).Replace(Environment.NewLine, "\n"));
        }

        [Fact]
        public void ObjectListScriptsTheObjectsNamedAndRefusesAnUnknownOne()
        {
            Directory.CreateDirectory(Path.Combine(_root, "local"));
            DatabaseJobTests.Sqlite(Database("a"), "create table t(n text); create view v as select n from t;");
            string script = Path.Combine(_root, "v.sql");
            // Only the view named in bracket form is scripted; the table it reads from is left
            // out.
            EngineTests.Run(0, "-verb:sync", "-source:dbFullSql=Data Source=local;Initial Catalog=a,objectList=[dbo].[v]", "-dest:dbFullSql=" + script);
            Assert.Equal("CREATE VIEW v as select n from t;\nGO\n", File.ReadAllText(script).Replace(Environment.NewLine, "\n"));
            // An unknown name makes the run fail with exit code 1.
            EngineTests.Run(1, "-verb:sync", "-source:dbFullSql=Data Source=local;Initial Catalog=a,objectList=w", "-dest:dbFullSql=" + Path.Combine(_root, "w.sql"));
        }
    }
}
