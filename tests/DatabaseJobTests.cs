/*
 * Runs the tool's dbSqlite and dbFullSql jobs through Main and checks the results with the sqlite3
 * command-line tool, which must be on the PATH. The constructor builds a.db in a per-test temp
 * folder: table t with two rows and a trigger tr. Each test then syncs it to another file, to a
 * package or back, and queries the outcome. Expected outputs use sqlite3's default list form,
 * columns joined by '|' with one row per line.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The database jobs of dorvodex, run through Main as a user runs them, over SQLite files made
    /// and read with the sqlite3 tool.
    /// </summary>
    public class DatabaseJobTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));

        public DatabaseJobTests()
        {
            Directory.CreateDirectory(_root);
            // The doubled quote in 'it''s' stores it's, which tests that quotes in data survive
            // the dump. The trigger body ends in "end;".
            Sqlite(P("a.db"), "create table t(id integer primary key, n text); insert into t(n) values('x'), ('it''s'); create trigger tr after delete on t begin select 1; end;");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private string P(string name)
        {
            return Path.Combine(_root, name);
        }

        /// <summary>
        /// Runs SQL on a SQLite file with the sqlite3 tool and returns what it prints.
        /// </summary>
        internal static string Sqlite(string file, string sql)
        {
            // The file path and the SQL are each wrapped in double quotes on the command line, so
            // the SQL passed here must not contain a double quote. Output can only be redirected
            // with UseShellExecute off.
            ProcessStartInfo start = new ProcessStartInfo("sqlite3", "\"" + file + "\" \"" + sql + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                // Output is read to the end before waiting for exit; otherwise a full output pipe
                // could leave the child waiting forever.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Removing \r lets the expected strings use bare \n on every platform.
                return output.Replace("\r", string.Empty);
            }
        }

        [Fact]
        public void DbSqliteCopiesTablesAndRowsIntoANewFile()
        {
            EngineTests.Run(0, "-verb:sync", "-source:dbSqlite=Data Source=" + P("a.db"), "-dest:dbSqlite=Data Source=" + P("b.db"));
            // The ids 1 and 2 come from the integer primary key filled in by the two inserts in
            // the constructor.
            Assert.Equal("1|x\n2|it's\n", Sqlite(P("b.db"), "select * from t"));
            // The dump is run in batches that end with END; (a trigger's end), which they keep.
            Assert.Equal("tr\n", Sqlite(P("b.db"), "select name from sqlite_master where type = 'trigger'"));
        }

        [Fact]
        public void DbSqliteGoesIntoAPackageAndBackOut()
        {
            EngineTests.Run(0, "-verb:sync", "-source:dbSqlite=Data Source=" + P("a.db"), "-dest:package=" + P("p.zip"));
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("p.zip"), "-dest:dbSqlite=Data Source=" + P("c.db"));
            Assert.Equal("1|x\n2|it's\n", Sqlite(P("c.db"), "select * from t"));
        }

        [Fact]
        public void ADbSqlitePackageSyncedToAutoMakesItsDatabaseAgain()
        {
            EngineTests.Run(0, "-verb:sync", "-source:dbSqlite=Data Source=" + P("a.db"), "-dest:package=" + P("p.zip"));
            // Deleting the source first means the final query can only pass if the auto
            // destination rebuilt a.db from the path recorded in the package.
            File.Delete(P("a.db"));
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("p.zip"), "-dest:auto");
            Assert.Equal("1|x\n2|it's\n", Sqlite(P("a.db"), "select * from t"));
        }

        [Fact]
        public void IncludeDataFalseCopiesTheSchemaAlone()
        {
            EngineTests.Run(0, "-verb:sync", "-source:dbSqlite=Data Source=" + P("a.db") + ",includeData=false", "-dest:dbSqlite=Data Source=" + P("b.db"));
            // count(*) prints 0 instead of failing, which also shows that table t itself was
            // created.
            Assert.Equal("0\n", Sqlite(P("b.db"), "select count(*) from t"));
        }

        [Fact]
        public void AMissingSourceDatabaseIsRefusedAndNotMade()
        {
            EngineTests.Run(1, "-verb:sync", "-source:dbSqlite=Data Source=" + P("none.db"), "-dest:dbSqlite=Data Source=" + P("b.db"));
            // The job must fail without opening the missing file in a way that creates it.
            Assert.False(File.Exists(P("none.db")));
        }

        [Fact]
        public void ATransactedRunTakesTheDumpsOwnTransactionIntoItsOwn()
        {
            EngineTests.Run(0, "-verb:sync", "-source:dbSqlite=Data Source=" + P("a.db"), "-dest:dbSqlite=Data Source=" + P("b.db") + ",transacted=true");
            Assert.Equal("1|x\n2|it's\n", Sqlite(P("b.db"), "select * from t"));
        }

        [Fact]
        public void ATransactedScriptThatFailsHalfWayLeavesNothingBehind()
        {
            Sqlite(P("a.db"), "create table u(y);");
            Sqlite(P("b.db"), "create table u(y);");
            // a.db now also has table u, and b.db already has one, so creating u in b fails
            // partway through the script and the run exits 1.
            EngineTests.Run(1, "-verb:sync", "-source:dbSqlite=Data Source=" + P("a.db"), "-dest:dbSqlite=Data Source=" + P("b.db") + ",transacted=true");
            // .tables lists only u, so nothing the script did before the failure, table t
            // included, stays in b.db.
            Assert.Equal("u\n", Sqlite(P("b.db"), ".tables"));
        }

        [Fact]
        public void DbFullSqlRunsAScriptFileIntoASqlCeFile()
        {
            // Batches are separated by GO lines in upper and lower case, so the splitter has to
            // match either case.
            File.WriteAllText(P("s.sql"), "create table a(x int)\nGO\ninsert into a values(1)\ngo\n");
            EngineTests.Run(0, "-verb:sync", "-source:dbFullSql=" + P("s.sql"), "-dest:dbFullSql=Data Source=" + P("x.sdf"));
            // The .sdf destination is read with sqlite3, so the file the job writes is a SQLite
            // database.
            Assert.Equal("1\n", Sqlite(P("x.sdf"), "select x from a"));
            EngineTests.Run(0, "-verb:sync", "-source:dbFullSql=" + P("s.sql"), "-dest:dbFullSql=" + P("copy.sql"));
            // A script-file destination receives the source script exactly as written, GO lines
            // included.
            Assert.Equal(File.ReadAllText(P("s.sql")), File.ReadAllText(P("copy.sql")));
        }
    }
}
