/*
 * Runs the application, pool, auth-override and content jobs of dorvodex end to end through
 * EngineTests.Run, against a throwaway folder tree that WINDIR is pointed at for the length of
 * each test. The constructor builds that tree with an applicationHost.config holding one pool and
 * one site, copies in the admin schema, and sets the web server version to 10 in the registry.
 * Each test then rewrites the config or metabase as needed, runs the engine, and reads the files
 * back to check what was written. Dispose puts WINDIR and the registry back and removes the tree.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The application and pool jobs of dorvodex, run through Main over an applicationHost.config
    /// (web server 10) or a MetaBase.xml (web server 6) in a folder WINDIR points at.
    /// </summary>
    [Collection("Registry")]
    public class AppPoolJobTests : IDisposable
    {
        /// <summary>
        /// Setup key under HKLM whose MajorVersion value SetWebServerVersion writes or removes.
        /// </summary>
        private const string InetStp = @"SOFTWARE\Microsoft\InetStp";
        /// <summary>
        /// Format template whose {0} is the physical path of Site A's root virtual directory; it
        /// holds one pool, DefaultAppPool at v4.0, and one site whose root application uses that
        /// pool, so a fresh config has exactly one application element.
        /// </summary>
        private const string AppHostConfig =
            "<configuration><configSections><sectionGroup name=\"system.applicationHost\"><section name=\"sites\" /><section name=\"applicationPools\" /></sectionGroup></configSections>"
            + "<system.applicationHost><applicationPools><add name=\"DefaultAppPool\" managedRuntimeVersion=\"v4.0\" /></applicationPools>"
            + "<sites><site name=\"Site A\" id=\"1\"><application path=\"/\" applicationPool=\"DefaultAppPool\">"
            + "<virtualDirectory path=\"/\" physicalPath=\"{0}\" /></application></site></sites></system.applicationHost></configuration>";

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own uniquely named
        /// folder and none sees another's files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read in a field initializer, before the constructor body repoints WINDIR, so Dispose can
        /// restore the value the process started with.
        /// </summary>
        private readonly string _windir = Environment.GetEnvironmentVariable("WINDIR");
        /// <summary>
        /// Field initializers run before the constructor body, so this records whether the setup
        /// key existed before SetWebServerVersion(10) creates it.
        /// </summary>
        private readonly bool _hadInetStp = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(InetStp) != null;

        /// <summary>
        /// The order matters: the folders and files are all in place before WINDIR is redirected,
        /// so the first engine run already finds a complete config tree.
        /// </summary>
        public AppPoolJobTests()
        {
            string config = P("win", "system32", "inetsrv", "config");
            Directory.CreateDirectory(Path.Combine(config, "schema"));
            Directory.CreateDirectory(P("www"));
            File.WriteAllText(P("www", "index.html"), "hello");
            // The schema file is taken from the test output folder, so it has to be copied there
            // at build time or every test in the class fails here.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppHostAdmin_schema.xml"), Path.Combine(config, "schema", "AppHostAdmin_schema.xml"));
            // The site root is filled in as P("www"), the folder holding index.html with its five
            // bytes of content.
            File.WriteAllText(ConfigFile, string.Format(AppHostConfig, P("www")));
            Environment.SetEnvironmentVariable("WINDIR", P("win"));
            SetWebServerVersion(10);
        }

        public void Dispose()
        {
            // Runs even when a test fails, so a later test class never inherits the temporary
            // WINDIR.
            Environment.SetEnvironmentVariable("WINDIR", _windir);
            // The key is put back at version 10 if it existed before and deleted otherwise; the
            // earlier MajorVersion value itself is not restored.
            SetWebServerVersion(_hadInetStp ? 10 : 0);
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Writes the web server's version into its setup key (0: none) and drops the values the
        /// program keeps of it for the run.
        /// </summary>
        private static void SetWebServerVersion(int majorVersion)
        {
            // Zero stands for no web server, so the whole key is removed; passing false lets the
            // call succeed when the key is already absent.
            if (majorVersion == 0)
            {
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(InetStp, false);
            }
            else
            {
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(InetStp))
                {
                    // Written as a DWORD because that is the value kind the program reads back.
                    key.SetValue("MajorVersion", majorVersion, RegistryValueKind.DWord);
                }
            }
            // Both fields are private statics, so they can only be reached through reflection with
            // NonPublic and Static flags.
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            // Setting these statics to null makes the program read the registry again on its next
            // check, rather than keeping a version picked up by an earlier test in the same
            // process.
            typeof(App.IisVersions.IisVersionChecks).GetField("s_iisMajorVersion", flags).SetValue(null, null);
            typeof(rf.FeatureToggles).GetField("_isWebServerInstalled", flags).SetValue(null, null);
        }

        /// <summary>
        /// Joins the parts under this test's root; for example P("www", "index.html") gives
        /// _root/www/index.html.
        /// </summary>
        internal string P(params string[] parts)
        {
            return Path.Combine(_root, Path.Combine(parts));
        }

        private string ConfigFile
        {
            get { return P("win", "system32", "inetsrv", "config", "applicationHost.config"); }
        }

        /// <summary>
        /// Loads the file from disk on every call, so each assertion sees what the last engine run
        /// wrote rather than an earlier snapshot.
        /// </summary>
        internal XmlDocument Config()
        {
            XmlDocument document = new XmlDocument();
            document.Load(ConfigFile);
            return document;
        }

        [Fact]
        public void CreateAppAddsTheApplicationWithItsParentsPoolOnce()
        {
            // The first argument of EngineTests.Run is the exit code the run must end with; here
            // 0, and the summary must report one object updated for the new application.
            Assert.Contains("objectsUpdated=\"1\"", EngineTests.Run(0, "-verb:sync", "-source:createApp", "-dest:createApp=Site A/app"));
            XmlElement application = (XmlElement)Config().SelectSingleNode("//site[@name='Site A']/application[@path='/app']");
            Assert.Equal("DefaultAppPool", application.GetAttribute("applicationPool"));
            // The new application's folder is the parent site's root folder plus the application
            // name, so Site A/app maps to P("www") followed by \app.
            Assert.Equal(P("www") + "\\app", application.SelectSingleNode("virtualDirectory[@path='/']/@physicalPath").Value);

            Assert.Contains("appExists=\"True\"", EngineTests.Run(0, "-verb:dump", "-source:createApp=Site A/app"));
            // Syncing a second time finds the application already in place, so nothing is updated
            // and the config still holds only two applications, the root and /app.
            Assert.Contains("objectsUpdated=\"0\"", EngineTests.Run(0, "-verb:sync", "-source:createApp", "-dest:createApp=Site A/app"));
            Assert.Equal(2, Config().SelectNodes("//application").Count);
        }

        [Fact]
        public void CreateAppRefusesPoolSettingsThatDifferFromTheClosestPools()
        {
            // DefaultAppPool runs v4.0, so asking for v9.9 does not match and the run must exit
            // with 1 without adding the application.
            EngineTests.Run(1, "-verb:sync", "-source:createApp,managedRuntimeVersion=v9.9", "-dest:createApp=Site A/app");
            Assert.Null(Config().SelectSingleNode("//application[@path='/app']"));
            // With v4.0 the setting matches the pool the new application would share, so the same
            // sync now succeeds.
            EngineTests.Run(0, "-verb:sync", "-source:createApp,managedRuntimeVersion=v4.0", "-dest:createApp=Site A/app");
            Assert.NotNull(Config().SelectSingleNode("//application[@path='/app']"));
        }

        [Fact]
        public void CreateAppUnderWebServer6AddsTheMetabaseKey()
        {
            // Switching to version 6 makes the jobs work on MetaBase.xml instead of
            // applicationHost.config; Dispose resets the version afterwards.
            SetWebServerVersion(6);
            string metabase = P("win", "system32", "inetsrv", "MetaBase.xml");
            // The pool name is set only on the /LM/W3SVC key, the site name on /LM/W3SVC/1, and
            // the root folder /srv/a on /LM/W3SVC/1/ROOT.
            File.WriteAllText(metabase, "<metabase><key path='/LM/W3SVC'><property id='9101' ut='1' attr='1' dt='2' data='DefaultAppPool'/></key>"
                + "<key path='/LM/W3SVC/1'><property id='1015' ut='1' attr='0' dt='2' data='Default Web Site'/></key>"
                + "<key path='/LM/W3SVC/1/ROOT'><property id='3001' ut='2' attr='1' dt='2' data='/srv/a'/></key></metabase>");

            EngineTests.Run(0, "-verb:sync", "-source:createApp", "-dest:createApp=Default Web Site/app");
            XmlDocument document = new XmlDocument();
            document.Load(metabase);
            XmlNode key = document.SelectSingleNode("//key[@path='/LM/W3SVC/1/ROOT/app']");
            // The new key carries a property whose data is its own metabase path.
            Assert.Equal("/LM/W3SVC/1/ROOT/app", key.SelectSingleNode("property[@id='2103']/@data").Value);
            // The ROOT key's property with data /srv/a comes out on the new key as /srv/a\app, the
            // parent value plus the application name.
            Assert.Equal("/srv/a\\app", key.SelectSingleNode("property[@id='3001']/@data").Value);
            // The dump reports DefaultAppPool for the new application even though only the
            // /LM/W3SVC key names that pool.
            Assert.Contains("applicationPool=\"DefaultAppPool\" appExists=\"True\"", EngineTests.Run(0, "-verb:dump", "-source:createApp=Default Web Site/app"));
        }

        [Fact]
        public void RecycleAppShowsThePoolAndRecyclesIt()
        {
            // The dump shows the state of the pool the site's root application uses.
            Assert.Contains("appPool=\"DefaultAppPool\" appPoolState=\"Started\" workerProcesses=\"1\"", EngineTests.Run(0, "-verb:dump", "-source:recycleApp=Site A"));
            EngineTests.Run(0, "-verb:sync", "-source:recycleApp", "-dest:recycleApp=Site A,recycleMode=AppPool");
            // A second recycle through the auto destination also counts, so after the two runs the
            // state file records two recycles.
            EngineTests.Run(0, "-verb:sync", "-source:recycleApp=Site A", "-dest:auto");
            XmlDocument state = new XmlDocument();
            // The constructor never writes appPoolState.xml, so the file read here is the one the
            // recycle runs produced.
            state.Load(P("win", "system32", "inetsrv", "config", "appPoolState.xml"));
            Assert.Equal("2", state.SelectSingleNode("//pool[@name='DefaultAppPool']/@recycles").Value);
        }

        [Fact]
        public void RecycleAppFailsOnAStoppedOrUnknownPool()
        {
            string stateFile = P("win", "system32", "inetsrv", "config", "appPoolState.xml");
            // Marking the pool as stopped makes the recycle fail with exit code 1 and leaves the
            // file without a recycles attribute.
            File.WriteAllText(stateFile, "<appPools><pool name='DefaultAppPool' state='Stopped'/></appPools>");
            EngineTests.Run(1, "-verb:sync", "-source:recycleApp", "-dest:recycleApp=Site A");
            Assert.DoesNotContain("recycles", File.ReadAllText(stateFile));

            // Pointing the root application at a pool with no add element makes even the dump
            // fail.
            File.WriteAllText(ConfigFile, File.ReadAllText(ConfigFile).Replace("applicationPool=\"DefaultAppPool\"", "applicationPool=\"Missing\""));
            EngineTests.Run(1, "-verb:dump", "-source:recycleApp=Site A");
        }

        [Fact]
        public void AppPoolConfigAddsThePoolWithTheSameAttributesAndThePoolAttributeProvidersSetOne()
        {
            // The source pool is changed to v2.0 so the copy can be told apart from the v4.0
            // default.
            File.WriteAllText(ConfigFile, File.ReadAllText(ConfigFile).Replace("managedRuntimeVersion=\"v4.0\"", "managedRuntimeVersion=\"v2.0\""));
            EngineTests.Run(0, "-verb:sync", "-source:appPoolConfig=DefaultAppPool", "-dest:appPoolConfig=PoolB");
            XmlElement pool = (XmlElement)Config().SelectSingleNode("//applicationPools/add[@name='PoolB']");
            Assert.Equal("v2.0", pool.GetAttribute("managedRuntimeVersion"));
            // The source pool has no managedPipelineMode attribute, yet PoolB is written with
            // Integrated, so the new pool receives a value for it.
            Assert.Equal("Integrated", pool.GetAttribute("managedPipelineMode"));

            // Lower-case classic is accepted and stored as Classic, and V3.5 is stored as v3.5, as
            // the assertions below check.
            EngineTests.Run(0, "-verb:sync", "-source:appPoolPipeline", "-dest:appPoolPipeline=PoolB,PipelineMode=classic");
            EngineTests.Run(0, "-verb:sync", "-source:appPoolNetFx=PoolB,NetFxVersion=V3.5", "-dest:auto");
            pool = (XmlElement)Config().SelectSingleNode("//applicationPools/add[@name='PoolB']");
            Assert.Equal("Classic", pool.GetAttribute("managedPipelineMode"));
            Assert.Equal("v3.5", pool.GetAttribute("managedRuntimeVersion"));
            // An unknown framework version and a pool name with no add element both end the run
            // with exit code 1.
            EngineTests.Run(1, "-verb:sync", "-source:appPoolNetFx", "-dest:appPoolNetFx=PoolB,NetFxVersion=v9.9");
            EngineTests.Run(1, "-verb:sync", "-source:appPoolPipeline", "-dest:appPoolPipeline=NoPool,PipelineMode=Classic");
        }

        [Fact]
        public void IisAppCreatesTheApplicationAndCopiesItsFiles()
        {
            Directory.CreateDirectory(P("www", "app1", "sub"));
            File.WriteAllText(P("www", "app1", "sub", "b.txt"), "two");
            // Replace changes every match, and the config holds a single closing application tag
            // at this point, so exactly one /app1 application is added after the root.
            File.WriteAllText(ConfigFile, File.ReadAllText(ConfigFile).Replace("</application>",
                "</application><application path=\"/app1\" applicationPool=\"DefaultAppPool\"><virtualDirectory path=\"/\" physicalPath=\"" + P("www", "app1") + "\" /></application>"));

            // Copying app1 to app2 creates both the application element and its folder under the
            // site root, subfolders included.
            EngineTests.Run(0, "-verb:sync", "-source:iisApp=Site A/app1", "-dest:iisApp=Site A/app2");
            Assert.Equal("two", File.ReadAllText(P("www", "app2", "sub", "b.txt")));
            Assert.NotNull(Config().SelectSingleNode("//application[@path='/app2']"));
            // Repeating the sync finds nothing to change, so every count in the summary is zero.
            Assert.Contains("objectsAdded=\"0\" objectsDeleted=\"0\" objectsUpdated=\"0\"", EngineTests.Run(0, "-verb:sync", "-source:iisApp=Site A/app1", "-dest:iisApp=Site A/app2"));

            // The same application also travels through a package file and is unpacked as app3
            // with the same contents.
            EngineTests.Run(0, "-verb:sync", "-source:iisApp=Site A/app2", "-dest:package=" + P("app.zip"));
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("app.zip"), "-dest:iisApp=Site A/app3");
            Assert.Equal("two", File.ReadAllText(P("www", "app3", "sub", "b.txt")));
            Assert.NotNull(Config().SelectSingleNode("//application[@path='/app3']"));

            // The pool settings are checked against the pool of the destination's application.
            File.WriteAllText(ConfigFile, File.ReadAllText(ConfigFile).Replace("<add name=\"DefaultAppPool\"", "<add name=\"Old\" managedRuntimeVersion=\"v2.0\" /><add name=\"DefaultAppPool\"")
                .Replace("path=\"/app1\" applicationPool=\"DefaultAppPool\"", "path=\"/app1\" applicationPool=\"Old\""));
            // Here app1 sits on pool Old at v2.0, while app4 would be placed on DefaultAppPool at
            // v4.0; the settings differ, so the run exits with 1 and no app4 is written.
            EngineTests.Run(1, "-verb:sync", "-source:iisApp=Site A/app1", "-dest:iisApp=Site A/app4");
            Assert.Null(Config().SelectSingleNode("//application[@path='/app4']"));
        }

        [Fact]
        public void AppHostAuthOverrideWritesTheOverrideAndRefusesAMalformedValue()
        {
            // The destination takes the form path;section=mode, and Deny is written as the
            // overrideMode of that section's location.
            EngineTests.Run(0, "-verb:sync", "-source:appHostAuthOverride", "-dest:appHostAuthOverride=Site A;windowsAuthentication=Deny");
            // A backslash in the path is written as a forward slash in the location path (Site
            // A/app), and the value disable is written as enabled="false".
            EngineTests.Run(0, "-verb:sync", "-source:appHostAuthOverride", "-dest:appHostAuthOverride=Site A\\app;anonymousAuthentication=disable");
            XmlDocument document = Config();
            Assert.Equal("Deny", document.SelectSingleNode("//location[@path='Site A'][.//windowsAuthentication]/@overrideMode").Value);
            Assert.Equal("false", document.SelectSingleNode("//location[@path='Site A/app']//anonymousAuthentication/@enabled").Value);

            // The file is captured before the three refused runs so the test can show that none of
            // them changes it.
            string before = File.ReadAllText(ConfigFile);
            // Extra semicolon-separated parts give the path error, an unknown mode such as Foo
            // gives the modes error, and an unknown site simply fails.
            Assert.Contains("ApphostAuthOverridePathError", EngineTests.Run(1, "-verb:sync", "-source:appHostAuthOverride", "-dest:appHostAuthOverride=Site A;a;b"));
            Assert.Contains("ApphostAuthOverrideModes", EngineTests.Run(1, "-verb:sync", "-source:appHostAuthOverride", "-dest:appHostAuthOverride=Site A;windowsAuthentication=Foo"));
            EngineTests.Run(1, "-verb:sync", "-source:appHostAuthOverride", "-dest:appHostAuthOverride=Nowhere;windowsAuthentication=Deny");
            Assert.Equal(before, File.ReadAllText(ConfigFile));
        }

        [Fact]
        public void AppPoolExtensionBringsTheApplicationsPoolAlongUnlessTurnedOff()
        {
            // PoolB's settings differ from DefaultAppPool's, so the check below shows that PoolB
            // itself, not the default pool, travels with app1.
            string withPool = File.ReadAllText(ConfigFile).Replace("</applicationPools>", "<add name=\"PoolB\" managedRuntimeVersion=\"v4.0\" managedPipelineMode=\"Classic\" /></applicationPools>")
                .Replace("</application>", "</application><application path=\"/app1\" applicationPool=\"PoolB\"><virtualDirectory path=\"/\" physicalPath=\"" + P("www") + "\" /></application>");
            File.WriteAllText(ConfigFile, withPool);
            // Dumping the application also lists its pool with the pool's attributes, which is
            // what the pool extension contributes.
            Assert.Contains("appPoolConfig PoolB managedRuntimeVersion=\"v4.0\" managedPipelineMode=\"Classic\"", EngineTests.Run(0, "-verb:dump", "-source:createApp=Site A/app1"));
            EngineTests.Run(0, "-verb:sync", "-source:createApp=Site A/app1", "-dest:package=" + P("linked.zip"));
            // With the pool extension turned off, the second package carries the application
            // alone.
            EngineTests.Run(0, "-verb:sync", "-source:createApp=Site A/app1", "-dest:package=" + P("alone.zip"), "-disableLink:AppPoolExtension");
            string withoutPool = string.Format(AppHostConfig, P("www"));

            // Restoring onto a config without PoolB shows whether each package brings the pool.
            File.WriteAllText(ConfigFile, withoutPool);
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("alone.zip"), "-dest:createApp=Site A/app1");
            Assert.Null(Config().SelectSingleNode("//applicationPools/add[@name='PoolB']"));
            // The previous restore added app1, so the config is reset to let the linked package
            // start from the same state.
            File.WriteAllText(ConfigFile, withoutPool);

            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("linked.zip"), "-dest:createApp=Site A/app1");
            // Only the linked package recreates PoolB, with its Classic pipeline mode intact.
            Assert.Equal("Classic", Config().SelectSingleNode("//applicationPools/add[@name='PoolB']/@managedPipelineMode").Value);
        }

        [Fact]
        public void ContentExtensionTurnedOnCarriesAVirtualDirectorysFolder()
        {
            // Without the content extension, dumping the site's config lists no files from its
            // folders.
            Assert.DoesNotContain("index.html", EngineTests.Run(0, "-verb:dump", "-source:appHostConfig=Site A"));
            // With the extension turned on the site's folder is carried, so index.html shows up
            // with its size of five bytes, the length of "hello".
            Assert.Contains("filePath " + P("www", "index.html") + " size=\"5\"", EngineTests.Run(0, "-verb:dump", "-source:appHostConfig=Site A", "-enableLink:ContentExtension"));

            EngineTests.Run(0, "-verb:sync", "-source:appHostConfig=Site A", "-dest:package=" + P("site.zip"), "-enableLink:ContentExtension");
            File.Delete(P("www", "index.html"));
            // The extension must also be turned on for the restore, which brings back the deleted
            // file with its content.
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("site.zip"), "-dest:appHostConfig=Site A", "-enableLink:ContentExtension");
            Assert.Equal("hello", File.ReadAllText(P("www", "index.html")));
        }

        [Fact]
        public void ContentPathLibPutsTheFilesInTheApprootFolderBesideTheSitesFolder()
        {
            // The web server keeps its folders in Windows form.
            File.WriteAllText(ConfigFile, string.Format(AppHostConfig, P("www").Replace('/', '\\')));
            // The source folder lies outside the site's folder and is copied as a whole,
            // subfolders included.
            Directory.CreateDirectory(P("app", "sub"));
            File.WriteAllText(P("app", "sub", "f.txt"), "content");

            EngineTests.Run(0, "-verb:sync", "-source:contentPathLib=" + P("app"), "-dest:contentPathLib=Site A/lib");
            // The files land in an approot folder next to the site's www folder, under the name
            // given after the site, here lib.
            Assert.Equal("content", File.ReadAllText(P("approot", "lib", "sub", "f.txt")));
            // A destination that names no known site ends the run with exit code 1.
            EngineTests.Run(1, "-verb:sync", "-source:contentPathLib=" + P("app"), "-dest:contentPathLib=Nowhere");
        }
    }
}
