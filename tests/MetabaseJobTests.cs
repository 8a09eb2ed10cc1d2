/*
 * Runs metabase jobs through EngineTests.Run against an XML metabase file that the Metabase helper
 * writes under a temp folder and exposes by pointing WINDIR at it. The tests dump keys by path or
 * by site name, sync one key into another, and check that read-only destinations leave the file
 * untouched. Others restore pools from a package with and without the rule that guards the classic
 * pool, and write an InetStp MajorVersion value to steer version-dependent behaviour. WINDIR is
 * process-wide, so Dispose restores the value captured when the instance was built, and each
 * registry key is deleted in a finally block.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// metaKey and readOnlyMetaKey through dorvodex, over the metabase file of the stand-in
    /// (%WINDIR%\system32\inetsrv\MetaBase.xml), and the metabase rules on its keys.
    /// </summary>
    [Collection("Registry")]
    public class MetabaseJobTests : IDisposable
    {
        /// <summary>
        /// Site 1 is named Default Web Site, with a ROOT key holding /srv/a and an app child. The
        /// dumps below expect property 3001 to show as Path with attributes Inherit, and 6016 as
        /// AccessFlags.
        /// </summary>
        private const string Site =
            "<key path='/LM/W3SVC/1'><property id='1015' ut='1' attr='0' dt='2' data='Default Web Site'/></key>" +
            "<key path='/LM/W3SVC/1/ROOT'><property id='1002' ut='1' attr='0' dt='2' data='IIsWebVirtualDir'/>" +
            "<property id='3001' ut='2' attr='1' dt='2' data='/srv/a'/></key>" +
            "<key path='/LM/W3SVC/1/ROOT/app'><property id='6016' ut='2' attr='1' dt='1' data='513'/></key>";

        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured before any test changes WINDIR, so Dispose can put it back.
        /// </summary>
        private readonly string _windir = Environment.GetEnvironmentVariable("WINDIR");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WINDIR", _windir);
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Points WINDIR at a folder whose metabase file holds the keys given, and returns the
        /// file's path.
        /// </summary>
        private string Metabase(string name, string keys)
        {
            // Each name gets its own tree and WINDIR follows the last call. A test can therefore
            // build two metabases, as the pool test does with a and b, and switch between them.
            string folder = Path.Combine(_root, name, "system32", "inetsrv");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "MetaBase.xml");
            File.WriteAllText(file, "<metabase>" + keys + "</metabase>");
            Environment.SetEnvironmentVariable("WINDIR", Path.Combine(_root, name));
            return file;
        }

        [Fact]
        public void DumpListsTheKeyItsPropertiesAndSubKeys()
        {
            Metabase("w", Site);

            // Dumping ROOT lists the key, its own property, and the app subkey with its property.
            string dump = EngineTests.Run(0, "-verb:dump", "-source:metaKey=/LM/W3SVC/1/ROOT");
            Assert.Contains("metaKey /LM/W3SVC/1/ROOT", dump);
            Assert.Contains("metaProperty /LM/W3SVC/1/ROOT/Path propertyId=\"3001\" userType=\"2\" attributes=\"Inherit\" dataType=\"String\" value=\"/srv/a\"", dump);
            Assert.Contains("metaKey /LM/W3SVC/1/ROOT/app", dump);
            Assert.Contains("metaProperty /LM/W3SVC/1/ROOT/app/AccessFlags propertyId=\"6016\"", dump);

            // The key is named by site name plus relative path. With MetadataGetInherited=true the
            // app key also shows /srv/a, a value only its parent ROOT defines.
            string bySiteName = EngineTests.Run(0, "-verb:dump", "-source:readOnlyMetaKey=Default Web Site/app,MetadataGetInherited=true");
            Assert.Contains("metaKey /LM/W3SVC/1/ROOT/app", bySiteName);
            Assert.Contains("value=\"/srv/a\"", bySiteName);

            // Site 9 is absent from the file, so this dump is run expecting the failing outcome.
            EngineTests.Run(1, "-verb:dump", "-source:metaKey=/LM/W3SVC/9");
        }

        [Fact]
        public void SyncWritesTheKeyAndDeletesWhatTheSourceLacks()
        {
            // The destination ROOT already holds an old subkey that the source lacks.
            string file = Metabase("w", Site + "<key path='/LM/W3SVC/2/ROOT/old'/>");

            // The sync deletes old, the single object reported deleted.
            Assert.Contains("objectsDeleted=\"1\"", EngineTests.Run(0, "-verb:sync", "-source:metaKey=/LM/W3SVC/1/ROOT", "-dest:metaKey=/LM/W3SVC/2/ROOT"));
            string dump = EngineTests.Run(0, "-verb:dump", "-source:metaKey=/LM/W3SVC/2/ROOT");
            Assert.Contains("metaProperty /LM/W3SVC/2/ROOT/Path propertyId=\"3001\" userType=\"2\" attributes=\"Inherit\" dataType=\"String\" value=\"/srv/a\"", dump);
            Assert.Contains("metaKey /LM/W3SVC/2/ROOT/app", dump);
            Assert.DoesNotContain("old", dump);
            Assert.Contains("objectsAdded=\"0\" objectsDeleted=\"0\" objectsUpdated=\"0\"", EngineTests.Run(0, "-verb:sync", "-source:metaKey=/LM/W3SVC/1/ROOT", "-dest:metaKey=/LM/W3SVC/2/ROOT"));

            // The file text is kept to prove that the two refused syncs below write nothing.
            string before = File.ReadAllText(file);
            // A readOnlyMetaKey destination is refused whether the source is a metaKey or a
            // readOnlyMetaKey.
            EngineTests.Run(1, "-verb:sync", "-source:metaKey=/LM/W3SVC/1/ROOT", "-dest:readOnlyMetaKey=/LM/W3SVC/3/ROOT");
            EngineTests.Run(1, "-verb:sync", "-source:readOnlyMetaKey=/LM/W3SVC/1/ROOT", "-dest:readOnlyMetaKey=/LM/W3SVC/3/ROOT");
            Assert.Equal(before, File.ReadAllText(file));
        }

        [Fact]
        public void TheClassicPoolKeyIsKeptUnlessItsRuleIsDisabled()
        {
            string package = Path.Combine(_root, "pools.zip");
            // The package is made from metabase a, which holds only DefaultAppPool.
            Metabase("a", "<key path='/LM/W3SVC/AppPools/DefaultAppPool'><property id='9021' ut='1' attr='0' dt='1' data='2'/></key>");
            EngineTests.Run(0, "-verb:sync", "-source:metaKey=/LM/W3SVC/AppPools", "-dest:package=" + package);
            // WINDIR switches to metabase b, which holds only the Classic .NET AppPool key that
            // the package lacks.
            string file = Metabase("b", "<key path='/LM/W3SVC/AppPools/Classic .NET AppPool'/>");

            // With default rules the sync adds DefaultAppPool but keeps the classic pool, even
            // though the source does not have it.
            EngineTests.Run(0, "-verb:sync", "-source:package=" + package, "-dest:metaKey=/LM/W3SVC/AppPools");
            Assert.Contains("Classic .NET AppPool", File.ReadAllText(file));
            Assert.Contains("DefaultAppPool", File.ReadAllText(file));

            // With ClassicAppPoolProtectRule disabled, the same sync deletes the classic pool as
            // absent from the source.
            EngineTests.Run(0, "-verb:sync", "-source:package=" + package, "-dest:metaKey=/LM/W3SVC/AppPools", "-disableRule:ClassicAppPoolProtectRule");
            Assert.DoesNotContain("Classic .NET AppPool", File.ReadAllText(file));
        }

        [Fact]
        public void KeysGoIntoAPackageUnderAWebServerOfVersion7()
        {
            const string inetStp = @"SOFTWARE\Microsoft\InetStp";
            // Clearing this static field before and after the run keeps a value held from another
            // test from deciding this one, and keeps this run's value from outliving it.
            System.Reflection.FieldInfo cached = typeof(App.IisVersions.IisVersionChecks).GetField("s_iisMajorVersion", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            string package = Path.Combine(_root, "keys.zip");
            Metabase("w", Site);
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(inetStp))
            {
                key.SetValue("MajorVersion", 10, RegistryValueKind.DWord);
            }
            cached.SetValue(null, null);
            try
            {
                EngineTests.Run(0, "-verb:sync", "-source:metaKey=/LM/W3SVC/1/ROOT", "-dest:package=" + package);
            }
            finally
            {
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(inetStp, false);
                cached.SetValue(null, null);
            }
            // The dump runs after the version has been cleared again and must still find the app
            // key inside the package.
            Assert.Contains("metaKey /LM/W3SVC/1/ROOT/app", EngineTests.Run(0, "-verb:dump", "-source:package=" + package));
        }

        [Fact]
        public void TheWamUserIsSyncedOnlyForAPoolOfASpecificUser()
        {
            const string inetStp = @"SOFTWARE\Microsoft\InetStp";
            // Template for one pool: {0} is the pool name and {1} the value of property 9021. Both
            // pools also carry property 7501 with IWAM_X.
            const string pool = "<key path='/LM/W3SVC/AppPools/{0}'><property id='9021' ut='1' attr='0' dt='1' data='{1}'/>" +
                "<property id='7501' ut='1' attr='0' dt='2' data='IWAM_X'/></key>";
            // Pool gets 9021=2 and UserPool gets 9021=3. The assertions expect WAMUserName to be
            // carried only in UserPool's copies.
            string file = Metabase("w", string.Format(pool, "Pool", 2) + string.Format(pool, "UserPool", 3));
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(inetStp))
            {
                key.SetValue("MajorVersion", 6, RegistryValueKind.DWord);
            }
            try
            {
                EngineTests.Run(0, "-verb:sync", "-source:metaKey=/LM/W3SVC/AppPools/Pool", "-dest:metaKey=/LM/W3SVC/AppPools/Copy");
                EngineTests.Run(0, "-verb:sync", "-source:metaKey=/LM/W3SVC/AppPools/UserPool", "-dest:metaKey=/LM/W3SVC/AppPools/UserCopy");
                EngineTests.Run(0, "-verb:sync", "-source:metaKey=/LM/W3SVC/AppPools", "-dest:package=" + Path.Combine(_root, "pools.zip"));
            }
            finally
            {
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(inetStp, false);
            }
            Assert.DoesNotContain("WAMUserName", EngineTests.Run(0, "-verb:dump", "-source:metaKey=/LM/W3SVC/AppPools/Copy"));
            Assert.Contains("WAMUserName", EngineTests.Run(0, "-verb:dump", "-source:metaKey=/LM/W3SVC/AppPools/UserCopy"));
            string pools = EngineTests.Run(0, "-verb:dump", "-source:package=" + Path.Combine(_root, "pools.zip"));
            // UserPool's own entry contains the text Pool/WAMUserName, so "UserPool/" is removed
            // first and only a plain Pool entry can match. For example, .../UserPool/WAMUserName
            // becomes .../WAMUserName.
            Assert.DoesNotContain("Pool/WAMUserName", pools.Replace("UserPool/", ""));
            Assert.Contains("UserPool/WAMUserName", pools);
        }
    }
}
