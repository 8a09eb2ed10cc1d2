/*
 * Runs the backupSettings and backupManager jobs end to end against an applicationHost.config in a
 * per-test folder that WINDIR is pointed at. The constructor creates a site folder with one file
 * and a manifest m.xml listing that folder, then writes the config with backups turned on.
 * Configure rewrites the config and calls the settings store's recycle handler through reflection,
 * so later runs use the new settings. Backups go to the backups folder as dorvodex_N.zip, numbered
 * from 1, and the tests check their contents, restores and rotation.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Xunit;

namespace Tests
{
    /// <summary>
    /// backupSettings and backupManager through dorvodex, over an applicationHost.config in a
    /// folder WINDIR points at (the stand-in stubs/Microsoft.Web.Administration reads it).
    /// </summary>
    [Collection("Registry")]
    public class BackupJobTests : IDisposable
    {
        /// <summary>
        /// Format template where {0} turns backups on or off and {1} is the backup folder; the
        /// site's location keeps two backups. The server-level provider element marks
        /// numberOfBackups and does not mention continueSyncOnBackupFailure, which matches the
        /// tests where the first can be written for the site and the second is refused.
        /// </summary>
        private const string AppHostConfig =
            "<configuration><system.applicationHost><sites><site name=\"Site A\" id=\"1\" /></sites></system.applicationHost>"
            + "<system.webServer><wdeploy><backup turnedOn=\"{0}\" backupPath=\"{1}\">"
            + "<backupSettingsProvider enabled=\"true\" numberOfBackups=\"true\" /></backup></wdeploy></system.webServer>"
            + "<location path=\"Site A\"><system.webServer><wdeploy><backup enabled=\"true\" numberOfBackups=\"2\" /></wdeploy></system.webServer></location></configuration>";

        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));
        private readonly string _windir = Environment.GetEnvironmentVariable("WINDIR");

        public BackupJobTests()
        {
            Directory.CreateDirectory(P("win", "system32", "inetsrv", "config", "schema"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppHostAdmin_schema.xml"), P("win", "system32", "inetsrv", "config", "schema", "AppHostAdmin_schema.xml"));
            Directory.CreateDirectory(P("site"));
            File.WriteAllText(P("site", "a.txt"), "hello");
            // The manifest names the site folder, so a backup made from it captures a.txt.
            File.WriteAllText(P("m.xml"), "<m><dirPath path=\"" + P("site") + "\" /></m>");
            Environment.SetEnvironmentVariable("WINDIR", P("win"));
            Configure(true);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WINDIR", _windir);
            Directory.Delete(_root, true);
        }

        private string P(params string[] parts)
        {
            return Path.Combine(_root, Path.Combine(parts));
        }

        /// <summary>
        /// Writes the configuration and has the settings store read it again, as a recycle does.
        /// </summary>
        private void Configure(bool turnedOn)
        {
            // The file has to be written before the handler below runs, or the store would reload
            // the old settings.
            File.WriteAllText(P("win", "system32", "inetsrv", "config", "applicationHost.config"), string.Format(AppHostConfig, turnedOn ? "true" : "false", P("backups")));
            // The handler is a private static method invoked with a null sender and empty event
            // args, the same arguments a recycle event would supply.
            typeof(DorvoDex.Program).Assembly.GetType("BackupConfig.BackupSettingsStore").GetMethod("OnReportRecycling", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { null, EventArgs.Empty });
        }

        private string Backup(int expectedExitCode)
        {
            // Backs up the manifest's contents into Site A's backups; the expected exit code is
            // passed straight through to EngineTests.Run.
            return EngineTests.Run(expectedExitCode, "-verb:sync", "-source:backupManager=" + P("m.xml"), "-dest:backupManager=Site A");
        }

        [Fact]
        public void BackupSettingsSyncWritesTheNumberIntoTheSitesLocation()
        {
            EngineTests.Run(0, "-verb:sync", "-source:backupSettings=Site A", "-dest:backupSettings=Site A,numberOfBackups=3");
            XmlDocument document = new XmlDocument();
            document.Load(P("win", "system32", "inetsrv", "config", "applicationHost.config"));
            Assert.Equal("3", document.SelectSingleNode("/configuration/location[@path='Site A']/system.webServer/wdeploy/backup/@numberOfBackups").Value);
            // The number is written only in the site's location, and the server-level backup
            // element gains no such attribute.
            Assert.Null(document.SelectSingleNode("/configuration/system.webServer/wdeploy/backup/@numberOfBackups"));
        }

        [Fact]
        public void BackupSettingTheServerDoesNotLetSitesWriteIsRefused()
        {
            string output = EngineTests.Run(1, "-verb:sync", "-source:backupSettings=Site A", "-dest:backupSettings=Site A,continueSyncOnBackupFailure=false");
            Assert.Contains("BackupSettingIsNotWritable", output);
            // The refused setting never reaches the config file.
            Assert.DoesNotContain("continueSyncOnBackupFailure", File.ReadAllText(P("win", "system32", "inetsrv", "config", "applicationHost.config")));
        }

        [Fact]
        public void BackupManagerBacksUpAManifestListsAndRestoresIt()
        {
            Backup(0);
            // The first backup for the site is numbered 1.
            string package = P("backups", "dorvodex_1.zip");
            Assert.Contains("filePath " + P("site", "a.txt"), EngineTests.Run(0, "-verb:dump", "-source:package=" + package));
            // The dump of the latest backup reports its size, which must equal the zip file's
            // length on disk.
            Assert.Contains("BackupSizeBytes=\"" + new FileInfo(package).Length + "\"", EngineTests.Run(0, "-verb:dump", "-source:backupManager=Site A,useLatest=true"));

            File.Delete(P("site", "a.txt"));
            File.WriteAllText(P("site", "b.txt"), "new");
            // Restoring makes the folder match the backup: a.txt comes back and b.txt, which was
            // added afterwards, is removed.
            EngineTests.Run(0, "-verb:sync", "-source:backupManager=Site A/dorvodex_1.zip", "-dest:backupManager=Site A/dorvodex_1.zip");
            Assert.Equal("hello", File.ReadAllText(P("site", "a.txt")));
            Assert.False(File.Exists(P("site", "b.txt")));
        }

        [Fact]
        public void ABackupsDatabaseIsRestoredWhereTheConnectionStringSays()
        {
            DatabaseJobTests.Sqlite(P("a.db"), "create table t(n text); insert into t values('x');");
            // The manifest now also lists a SQLite database, so the backup holds both the folder
            // and the table.
            File.WriteAllText(P("m.xml"), "<m><dirPath path=\"" + P("site") + "\" /><dbSqlite path=\"Data Source=" + P("a.db") + "\" /></m>");
            Backup(0);
            Directory.Delete(P("site"), true);
            // The connection string given to the restore overrides the one in the backup, so the
            // table lands in other.db instead of a.db.
            EngineTests.Run(0, "-verb:sync", "-source:backupManager=Site A/dorvodex_1.zip", "-dest:backupManager=Site A/dorvodex_1.zip,connectionString=Data Source=" + P("other.db"));
            Assert.Equal("x\n", DatabaseJobTests.Sqlite(P("other.db"), "select * from t"));
            Assert.Equal("hello", File.ReadAllText(P("site", "a.txt")));
        }

        [Fact]
        public void BackupIsRefusedWhenBackupsAreTurnedOff()
        {
            // With backups turned off the run must fail before any backup folder is created.
            Configure(false);
            Assert.Contains("BackupManualFailedBecauseTurnedOff", Backup(1));
            Assert.False(Directory.Exists(P("backups")));
        }

        [Fact]
        public void OldestBackupIsRemovedPastTheNumberOfBackups()
        {
            Backup(0);
            Backup(0);
            Backup(0);
            // The site keeps two backups, so the third one removes dorvodex_1.zip; the names are
            // sorted because Directory.GetFiles does not guarantee an order.
            Assert.Equal(new[] { "dorvodex_2.zip", "dorvodex_3.zip" }, Array.ConvertAll(Directory.GetFiles(P("backups")), Path.GetFileName).OrderBy(n => n));
        }
    }
}
