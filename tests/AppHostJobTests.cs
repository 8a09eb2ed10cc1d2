/*
 * Runs the program's web server configuration jobs end to end and checks what they print or write.
 * The constructor builds a private tree under the temp folder with an applicationHost.config, its
 * schema file and a site folder, points WINDIR at that tree, and marks the web server as installed
 * in the registry. Each test then calls EngineTests.Run with dump, sync or getDependencies
 * arguments, and reads back the output or reloads applicationHost.config with XPath. Two private
 * statics inside the program are changed by reflection: the cached web server version and the
 * provider registry's rules. Both are reset or restored afterwards, and Dispose undoes the
 * constructor's changes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The web server configuration jobs of dorvodex, run through Main over an
    /// applicationHost.config in a folder WINDIR points at, with the stand-in's schema file.
    /// </summary>
    [Collection("Registry")]
    public class AppHostJobTests : IDisposable
    {
        /// <summary>
        /// Registry path of the web server's setup key under HKLM. The constructor writes
        /// MajorVersion here, and two tests add a Components subkey below it.
        /// </summary>
        private const string InetStp = @"SOFTWARE\Microsoft\InetStp";
        /// <summary>
        /// Declares sites and applicationPools under system.applicationHost and defaultDocument
        /// under system.webServer, and defines DefaultAppPool and Site A with id 1, whose root
        /// application uses that pool. Default documents are on at server level with index.html and
        /// off in Site A's location. The {0} is filled by string.Format, so the text must hold no
        /// other braces.
        /// </summary>
        private const string AppHostConfig =
            "<configuration><configSections>"
            + "<sectionGroup name=\"system.applicationHost\"><section name=\"sites\" /><section name=\"applicationPools\" /></sectionGroup>"
            + "<sectionGroup name=\"system.webServer\"><section name=\"defaultDocument\" /></sectionGroup></configSections>"
            + "<system.applicationHost><applicationPools><add name=\"DefaultAppPool\" /></applicationPools>"
            + "<sites><site name=\"Site A\" id=\"1\"><application path=\"/\" applicationPool=\"DefaultAppPool\">"
            + "<virtualDirectory path=\"/\" physicalPath=\"{0}\" /></application></site></sites></system.applicationHost>"
            + "<system.webServer><defaultDocument enabled=\"true\"><files><add value=\"index.html\" /></files></defaultDocument></system.webServer>"
            + "<location path=\"Site A\"><system.webServer><defaultDocument enabled=\"false\" /></system.webServer></location></configuration>";

        /// <summary>
        /// A fresh GUID in N form (32 hex digits, no dashes) gives each test instance its own tree,
        /// which Dispose deletes whole.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor overrides WINDIR so that Dispose can put it back; if it is
        /// null, the restore removes the variable.
        /// </summary>
        private readonly string _windir = Environment.GetEnvironmentVariable("WINDIR");
        /// <summary>
        /// Dispose deletes the setup key only when this is false, so a key that existed before the
        /// test stays in place.
        /// </summary>
        private readonly bool _hadInetStp;

        public AppHostJobTests()
        {
            // The config folder sits at root\win\system32\inetsrv\config. Creating its schema
            // subfolder also creates every parent folder on the way.
            string config = P("win", "system32", "inetsrv", "config");
            Directory.CreateDirectory(Path.Combine(config, "schema"));
            Directory.CreateDirectory(P("www"));
            // The schema file comes from the test output folder. If it is missing there, File.Copy
            // throws and every test in the class fails at construction.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppHostAdmin_schema.xml"), Path.Combine(config, "schema", "AppHostAdmin_schema.xml"));
            // Site A's physical path becomes root\www, which the dump and sync tests compare
            // against.
            File.WriteAllText(Path.Combine(config, "applicationHost.config"), string.Format(AppHostConfig, P("www")));
            // Must happen before any Run call, so that the paths the program builds from WINDIR
            // land in the temp tree.
            Environment.SetEnvironmentVariable("WINDIR", P("win"));
            // The web server counts as installed when its setup key names version 7 or later.
            _hadInetStp = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(InetStp) != null;
            // CreateSubKey opens the key or creates it. Writing under HKLM normally needs
            // administrative rights.
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(InetStp))
            {
                // The value 10 clears the version 7 threshold.
                key.SetValue("MajorVersion", 10, RegistryValueKind.DWord);
            }
            // Clears the cached version so that the next Run reads the value written above, not
            // one an earlier test left behind.
            ResetIisVersion();
        }

        /// <summary>
        /// xUnit calls this after each test. It clears the cached version, restores WINDIR, removes
        /// the setup key if the constructor created it, and deletes the tree.
        /// </summary>
        public void Dispose()
        {
            // Cleared again so that later tests in other classes do not keep version 10 read from
            // this class's key.
            ResetIisVersion();
            Environment.SetEnvironmentVariable("WINDIR", _windir);
            if (!_hadInetStp)
            {
                // Passing false stops DeleteSubKeyTree from throwing when the key is already gone.
                // Deleting the tree also removes any Components subkey left below it.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(InetStp, false);
            }
            // The recursive delete also removes the packages the tests wrote into the tree.
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// The web server's version is read once a process; other tests set another.
        /// </summary>
        private static void ResetIisVersion()
        {
            // Writes null to the private static s_iisMajorVersion, which drops the value held for
            // the process. If the field is renamed, GetField returns null and SetValue throws, so
            // every test fails in its constructor.
            typeof(App.IisVersions.IisVersionChecks).GetField("s_iisMajorVersion", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Combines the parts under the root: P("win", "system32") gives root\win\system32, and
        /// calling it with no parts gives the root itself.
        /// </summary>
        internal string P(params string[] parts)
        {
            return Path.Combine(_root, Path.Combine(parts));
        }

        /// <summary>
        /// Reloads applicationHost.config from disk on each call, so it sees the program's latest
        /// write, and returns the first site with that name or null. The name is placed between
        /// single quotes in the XPath, so it must hold no apostrophe.
        /// </summary>
        internal XmlElement Site(string name)
        {
            XmlDocument document = new XmlDocument();
            document.Load(P("win", "system32", "inetsrv", "config", "applicationHost.config"));
            return (XmlElement)document.SelectSingleNode("//site[@name='" + name + "']");
        }

        [Fact]
        public void AppHostConfigDumpListsTheSiteItsApplicationAndVirtualDirectory()
        {
            // Dumps only Site A. One line each is expected for the site, its root application and
            // its root virtual directory.
            string dump = EngineTests.Run(0, "-verb:dump", "-source:appHostConfig=Site A");
            Assert.Contains("site Site A id=\"1\"", dump);
            Assert.Contains("application / applicationPool=\"DefaultAppPool\"", dump);
            Assert.Contains("virtualDirectory / physicalPath=\"" + P("www") + "\"", dump);
        }

        [Fact]
        public void AppHostConfigSyncAddsTheSiteWithANewIdAndTheSameApplication()
        {
            // A what-if run adds neither the site nor its location.
            string file = P("win", "system32", "inetsrv", "config", "applicationHost.config");
            // The texts are compared exactly, so any rewrite of the file by the what-if run fails
            // the check, even a change of formatting.
            string original = File.ReadAllText(file);
            EngineTests.Run(0, "-verb:sync", "-source:appHostConfig=Site A", "-dest:appHostConfig=Site B", "-whatif");
            Assert.Equal(original, File.ReadAllText(file));

            // The site-only name adds no application of its own (which the sync would delete again).
            File.WriteAllText(file, Regex.Replace(original, "<location.*</location>", ""));
            // The config has no line breaks, so the greedy regex removes everything from the first
            // <location to the last </location>. The sync must then report no deletions.
            Assert.Contains("objectsDeleted=\"0\"", EngineTests.Run(0, "-verb:sync", "-source:appHostConfig=Site A", "-dest:appHostConfig=Site B"));
            XmlElement site = Site("Site B");
            // The copy must not reuse Site A's id of 1.
            Assert.NotEqual("1", site.GetAttribute("id"));
            // Selects the root virtual directory of the root application, whose physical folder
            // must be Site A's.
            Assert.Equal(P("www"), site.SelectSingleNode("application[@path='/']/virtualDirectory[@path='/']/@physicalPath").Value);
            // A second identical sync must change nothing, which shows the first one left Site B
            // fully in step with Site A.
            Assert.Contains("objectsAdded=\"0\" objectsDeleted=\"0\" objectsUpdated=\"0\"", EngineTests.Run(0, "-verb:sync", "-source:appHostConfig=Site A", "-dest:appHostConfig=Site B"));
        }

        [Fact]
        public void AppHostConfigThroughAPackageGivesTheSameSite()
        {
            // Site A goes into a zip package, and the package is then applied to a destination
            // site named Site C.
            EngineTests.Run(0, "-verb:sync", "-source:appHostConfig=Site A", "-dest:package=" + P("s.zip"));
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("s.zip"), "-dest:appHostConfig=Site C");
            Assert.Equal("DefaultAppPool", Site("Site C").SelectSingleNode("application[@path='/']/@applicationPool").Value);
            // Only one application may exist, so applying the package adds no second root
            // application.
            Assert.Equal(1, Site("Site C").SelectNodes("application").Count);
        }

        [Fact]
        public void TheWholeConfigurationThroughAPackageRestoresItsEntriesAndTheDeclarationsTheSchemaSectionRuleAllows()
        {
            string file = P("win", "system32", "inetsrv", "config", "applicationHost.config");
            // An empty name after appHostConfig= packages the whole configuration, not a single
            // site.
            EngineTests.Run(0, "-verb:sync", "-source:appHostConfig=", "-dest:package=" + P("w.zip"));
            // A what-if run sets no section's overrideMode and deletes no section.
            string whatIf = File.ReadAllText(file).Replace("<location path=\"Site A\">", "<location path=\"Site A\" overrideMode=\"Deny\"><system.applicationHost><applicationPools /></system.applicationHost>");
            File.WriteAllText(file, whatIf);
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("w.zip"), "-dest:appHostConfig=", "-whatif");
            Assert.Equal(whatIf, File.ReadAllText(file));
            // Matches whatIf, since the what-if run left the file unchanged.
            string original = File.ReadAllText(file);
            // The pool rename hits only the pool's add element. The files list's add ends with
            // index.html" />, not DefaultAppPool" />, so the pattern does not match it.
            string changed = original.Replace("<section name=\"defaultDocument\" />", "").Replace("DefaultAppPool\" />", "Other\" />");
            // Keeps the text before the first <location and closes the root element, so the
            // destination has no Site A location at all.
            File.WriteAllText(file, changed.Substring(0, changed.IndexOf("<location")) + "</configuration>");

            // A declaration the rule's sectionList does not name is held back, and so is the
            // content of a section the destination does not declare.
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("w.zip"), "-dest:appHostConfig=");
            XmlDocument document = new XmlDocument();
            document.Load(file);
            Assert.Null(document.SelectSingleNode("//section[@name='defaultDocument']"));
            // Exactly one add must remain, named DefaultAppPool, so the renamed Other entry is
            // replaced rather than kept beside it.
            Assert.Equal("DefaultAppPool", document.SelectSingleNode("//applicationPools/add/@name").Value);
            Assert.Equal(1, document.SelectNodes("//applicationPools/add").Count);
            // The location is restored but without defaultDocument, because the destination still
            // does not declare that section.
            Assert.NotNull(document.SelectSingleNode("//location[@path='Site A']"));
            Assert.Null(document.SelectSingleNode("//location[@path='Site A']/system.webServer/defaultDocument"));

            // Named in sectionList, a declaration the schema defines comes back, and its content with it.
            WithRules("<rule name='SchemaSection'><sectionList><add name='^system\\.webServer/'/></sectionList></rule>",
                () => EngineTests.Run(0, "-verb:sync", "-source:package=" + P("w.zip"), "-dest:appHostConfig="));
            document.Load(file);
            // The regex ^system\.webServer/ matches system.webServer/defaultDocument, so the
            // declaration comes back inside its section group.
            Assert.NotNull(document.SelectSingleNode("//sectionGroup[@name='system.webServer']/section[@name='defaultDocument']"));
            // With the declaration present, the location's enabled="false" from the package is
            // written back as well.
            Assert.Equal("false", document.SelectSingleNode("//location[@path='Site A']/system.webServer/defaultDocument/@enabled").Value);
        }

        [Fact]
        public void AppHostSchemaSyncCopiesOnlyTheSchemaFilesTheSchemaListNames()
        {
            // An extra schema file beside AppHostAdmin_schema.xml that declares one section.
            string mine = P("win", "system32", "inetsrv", "config", "schema", "my_schema.xml");
            File.WriteAllText(mine, "<configSchema><sectionSchema name=\"my.section\" /></configSchema>");
            // The package is made while the file exists, and the file is then deleted, so only the
            // package holds it.
            EngineTests.Run(0, "-verb:sync", "-source:appHostSchema", "-dest:package=" + P("s.zip"));
            File.Delete(mine);

            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("s.zip"), "-dest:appHostSchema");
            // With the default rules, the packaged my_schema.xml is not written back.
            Assert.False(File.Exists(mine));
            // Naming my_schema without .xml is enough to select my_schema.xml.
            WithRules("<rule name='SchemaSection'><schemaList><add name='my_schema'/></schemaList></rule>",
                () => EngineTests.Run(0, "-verb:sync", "-source:package=" + P("s.zip"), "-dest:appHostSchema"));
            Assert.True(File.Exists(mine));
        }

        /// <summary>
        /// Runs the action with the settings file's rules section replaced by the given rules.
        /// </summary>
        internal static void WithRules(string rules, Action action)
        {
            // If the field is renamed, GetField returns null and the test throws before the action
            // runs. The saved navigator is put back in finally, so a failed assertion inside the
            // action cannot leave these rules for later tests.
            FieldInfo field = typeof(ip.DeploymentProviderRegistry).GetField("_rules", BindingFlags.Static | BindingFlags.NonPublic);
            object saved = field.GetValue(null);
            // Wrapping the rules in a <rules> root lets several rule elements parse as one
            // document. MoveToFirstChild moves from the document node onto that <rules> element,
            // which is what gets stored.
            XPathNavigator navigator = new XPathDocument(new StringReader("<rules>" + rules + "</rules>")).CreateNavigator();
            navigator.MoveToFirstChild();
            field.SetValue(null, navigator);
            try
            {
                action();
            }
            finally
            {
                field.SetValue(null, saved);
            }
        }

        [Fact]
        public void ASiteThatIsNotInTheFileFails()
        {
            // Both verbs must fail for an unknown site and print the same text, so they report a
            // missing site the same way.
            Assert.Equal(EngineTests.Run(1, "-verb:dump", "-source:appHostConfig=Nowhere"), EngineTests.Run(1, "-verb:getDependencies", "-source:appHostConfig=Nowhere"));
        }

        [Fact]
        public void ConfigSectionIsReadMergedOverTheServerLevelAndWrittenIntoItsLocation()
        {
            // With no location in brackets, the server level is read, where enabled is true.
            Assert.Contains("defaultDocument  enabled=\"true\"", EngineTests.Run(0, "-verb:dump", "-source:configSection=system.webServer/defaultDocument"));
            string location = "-dest:configSection=[MACHINE/WEBROOT/APPHOST/Site A]system.webServer/defaultDocument";
            // The same path used as a source: Site A's enabled="false" is merged over the server's
            // files list, so both appear in the dump.
            string merged = EngineTests.Run(0, "-verb:dump", location.Replace("-dest:", "-source:"));
            Assert.Contains("defaultDocument  enabled=\"false\"", merged);
            Assert.Contains("add index.html", merged);

            // Syncing the server-level section into Site A's location replaces the location's
            // false with true.
            EngineTests.Run(0, "-verb:sync", "-source:configSection=system.webServer/defaultDocument", location);
            XmlDocument document = new XmlDocument();
            document.Load(P("win", "system32", "inetsrv", "config", "applicationHost.config"));
            Assert.Equal("true", document.SelectSingleNode("//location[@path='Site A']/system.webServer/defaultDocument/@enabled").Value);
        }

        /// <summary>
        /// The server's default documents are index.html, default.htm and home.aspx; "Site A"
        /// removes default.htm and adds start.html; "Site A/app1" clears them and adds only.html.
        /// </summary>
        private void WriteDefaultDocuments()
        {
            // Each Replace depends on the exact text that AppHostConfig writes. A pattern that is
            // not found leaves the string unchanged, and the test then silently loses that level.
            string file = P("win", "system32", "inetsrv", "config", "applicationHost.config");
            File.WriteAllText(file, File.ReadAllText(file).Replace("<add value=\"index.html\" />", "<add value=\"index.html\" /><add value=\"default.htm\" /><add value=\"home.aspx\" />")
                .Replace("<defaultDocument enabled=\"false\" />", "<defaultDocument><files><remove value=\"default.htm\" /><add value=\"start.html\" /></files></defaultDocument>")
                .Replace("</configuration>", "<location path=\"Site A/app1\"><system.webServer><defaultDocument><files><clear /><add value=\"only.html\" /></files></defaultDocument></system.webServer></location></configuration>"));
        }

        private static string DefaultDocuments(string path)
        {
            // For example, DefaultDocuments("Site A/app1") reads [MACHINE/WEBROOT/APPHOST/Site
            // A/app1]system.webServer/defaultDocument.
            return EngineTests.Run(0, "-verb:dump", "-source:configSection=[MACHINE/WEBROOT/APPHOST/" + path + "]system.webServer/defaultDocument");
        }

        [Fact]
        public void ASyncIntoALocationLeavesTheLevelsAboveItAsTheyAre()
        {
            WriteDefaultDocuments();
            // Other has no location of its own, so it reads the server level. It is read before
            // and after the sync to show that level did not change.
            string other = DefaultDocuments("Other");
            EngineTests.Run(0, "-verb:sync", "-source:configSection=[MACHINE/WEBROOT/APPHOST/Site A/app1]system.webServer/defaultDocument", "-dest:configSection=[MACHINE/WEBROOT/APPHOST/Site A]system.webServer/defaultDocument");
            Assert.Equal(other, DefaultDocuments("Other"));
            // Site A must now read the same merged result as app1, which is only.html after the
            // clear. The path in the dump text is swapped so that the two outputs can be compared.
            Assert.Equal(DefaultDocuments("Site A/app1").Replace("Site A/app1", "Site A"), DefaultDocuments("Site A"));
        }

        [Fact]
        public void ACopiedSiteReadsAsItsSourceAtTheSiteAndTheApplication()
        {
            WriteDefaultDocuments();
            EngineTests.Run(0, "-verb:sync", "-source:appHostConfig=Site A", "-dest:appHostConfig=Site B");
            // The empty suffix checks the site level, and /app1 checks the application level below
            // it.
            foreach (string path in new[] { "", "/app1" })
            {
                // The site name is swapped in the source dump, so the name is the only difference
                // allowed.
                Assert.Equal(DefaultDocuments("Site A" + path).Replace("Site A", "Site B"), DefaultDocuments("Site B" + path));
            }
        }

        [Fact]
        public void AppHostSchemaListsTheSchemaFiles()
        {
            // The schema folder holds only the copied AppHostAdmin_schema.xml, which the dump
            // lists by file name.
            Assert.Contains("filePath AppHostAdmin_schema.xml", EngineTests.Run(0, "-verb:dump", "-source:appHostSchema"));
        }

        [Fact]
        public void WebServerListsEachPartAndAPackageOfItHoldsTheSameObjects()
        {
            string dump = EngineTests.Run(0, "-verb:dump", "-source:webServer");
            // Each part must begin a line, hence the leading newline. The trailing space after
            // certStoreSettings keeps it from matching a longer name.
            foreach (string part in new[] { "certStoreSettings ", "appHostSchema", "filePath AppHostAdmin_schema.xml", "appHostConfig", "site Site A", "serverRegSettings", "rootWebConfig32 /", "machineConfig32 /" })
            {
                Assert.Contains("\n" + part, dump);
            }
            EngineTests.Run(0, "-verb:sync", "-source:webServer", "-dest:package=" + P("ws.zip"));
            // Dumping the package must give the same listing as dumping the live server.
            string stored = EngineTests.Run(0, "-verb:dump", "-source:package=" + P("ws.zip"));
            // A zip keeps a file's time to two seconds.
            Assert.Equal(Regex.Replace(dump, "lastWriteTime=\"[^\"]*\"", ""), Regex.Replace(stored, "lastWriteTime=\"[^\"]*\"", ""));
        }

        [Fact]
        public void AWebServersPackageSyncedBackIntoItRestoresARemovedPoolAndALocationsSetting()
        {
            string file = P("win", "system32", "inetsrv", "config", "applicationHost.config");
            EngineTests.Run(0, "-verb:sync", "-source:webServer", "-dest:package=" + P("ws.zip"));
            // Removes DefaultAppPool and turns Site A's default documents back on, so the restore
            // has two changes to undo.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<add name=\"DefaultAppPool\" />", "").Replace("<defaultDocument enabled=\"false\" />", "<defaultDocument enabled=\"true\" />"));
            // Syncs the whole packaged server back into the live server.
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("ws.zip"), "-dest:webServer");
            XmlDocument document = new XmlDocument();
            document.Load(file);
            Assert.Equal("DefaultAppPool", document.SelectSingleNode("//applicationPools/add/@name").Value);
            Assert.Equal("false", document.SelectSingleNode("//location[@path='Site A']/system.webServer/defaultDocument/@enabled").Value);
        }

        [Fact]
        public void CertStoreSettingsThroughAPackageRestoreItsSecretsEncrypted()
        {
            const string Key = @"SOFTWARE\Microsoft\IIS\CentralCertProvider";
            // Only the parent key's existence is recorded. Finally deletes that parent tree when
            // it was absent, and CentralCertProvider goes with it.
            bool hadKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\IIS") != null;
            try
            {
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Key))
                {
                    // The values are stored as base64 of the protector's encrypted bytes, which is
                    // the form read back after the restore.
                    key.SetValue("Password", Convert.ToBase64String(CertificateProtection.CertificateKeyProtector.Encrypt("p1")));
                    key.SetValue("PrivateKeyPassword", Convert.ToBase64String(CertificateProtection.CertificateKeyProtector.Encrypt("p2")));
                }
                EngineTests.Run(0, "-verb:sync", "-source:certStoreSettings", "-dest:package=" + P("c.zip"));

                // With the key gone, the restore must fail and name this error.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(Key);
                Assert.Contains("CentralCertStoreNotSupportedError", EngineTests.Run(1, "-verb:sync", "-source:package=" + P("c.zip"), "-dest:certStoreSettings"));

                // An empty key is enough for the restore to succeed.
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Key).Dispose();
                EngineTests.Run(0, "-verb:sync", "-source:package=" + P("c.zip"), "-dest:certStoreSettings");
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Key))
                {
                    // Decrypting the restored values must give p1 and p2 again, so the secrets
                    // came back in a form the protector can decrypt.
                    Assert.Equal("p1", CertificateProtection.CertificateKeyProtector.Decrypt(Convert.FromBase64String((string)key.GetValue("Password"))));
                    Assert.Equal("p2", CertificateProtection.CertificateKeyProtector.Decrypt(Convert.FromBase64String((string)key.GetValue("PrivateKeyPassword"))));
                }
            }
            finally
            {
                if (!hadKey)
                {
                    Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\IIS", false);
                }
            }
        }

        [Fact]
        public void TurningOnAComponentTheDestinationLacksIsWarnedAbout()
        {
            string file = P("win", "system32", "inetsrv", "config", "applicationHost.config");
            // Declares windowsAuthentication under system.webServer/security/authentication and
            // turns it on in Site A's location, in place of the defaultDocument setting.
            File.WriteAllText(file, File.ReadAllText(file)
                .Replace("<section name=\"defaultDocument\" />", "<section name=\"defaultDocument\" /><sectionGroup name=\"security\"><sectionGroup name=\"authentication\"><section name=\"windowsAuthentication\" /></sectionGroup></sectionGroup>")
                .Replace("<defaultDocument enabled=\"false\" />", "<security><authentication><windowsAuthentication enabled=\"true\" /></authentication></security>"));
            // Copies Site A's setting to the server level while the setup key lists no such
            // component.
            string[] sync = { "-verb:sync", "-source:configSection=[MACHINE/WEBROOT/APPHOST/Site A]system.webServer/security/authentication/windowsAuthentication", "-dest:configSection=system.webServer/security/authentication/windowsAuthentication" };
            string original = File.ReadAllText(file);
            // The sync still goes through, and its output carries the
            // DependencyCheckComponentInUse warning.
            Assert.Contains("DependencyCheckComponentInUse", EngineTests.Run(0, sync));

            // The web server's setup records an installed component under InetStp\Components.
            File.WriteAllText(file, original);
            // The file is reset first, because the sync above wrote to it.
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(InetStp + @"\Components"))
            {
                // A DWORD of 1 under the component's name makes the same sync run without the
                // warning.
                key.SetValue("WindowsAuthentication", 1, RegistryValueKind.DWord);
            }
            try
            {
                Assert.DoesNotContain("DependencyCheckComponentInUse", EngineTests.Run(0, sync));
            }
            finally
            {
                // Removed in finally so that the component does not count as installed in later
                // tests. Passing false ignores a key that is already gone.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(InetStp + @"\Components", false);
            }
        }

        [Fact]
        public void GetDependenciesNamesTheSitesApplicationPoolAndTheComponentsItUses()
        {
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(InetStp + @"\Components"))
            {
                // Only DefaultDocument is marked as installed.
                key.SetValue("DefaultDocument", 1, RegistryValueKind.DWord);
            }
            try
            {
                XmlDocument dependencies = new XmlDocument();
                dependencies.LoadXml(EngineTests.Run(0, "-verb:getDependencies", "-source:appHostConfig=Site A"));
                // Site A's root application names DefaultAppPool, and the output lists that pool
                // with defined set to false.
                Assert.Equal("false", dependencies.SelectSingleNode("/dependencyInfo/appPool[@name='DefaultAppPool']/@defined").Value);
                Assert.NotNull(dependencies.SelectSingleNode("/dependencyInfo/component[@name='DefaultDocument']"));
                // WindowsAuthentication must be absent, because this config neither declares nor
                // uses it.
                Assert.Null(dependencies.SelectSingleNode("/dependencyInfo/component[@name='WindowsAuthentication']"));
            }
            finally
            {
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(InetStp + @"\Components", false);
            }
        }

        [Fact]
        public void APoolFromA32BitSourceRuns32BitCodeOnThis64BitMachine()
        {
            // Packages the whole configuration. The package's systemInfo.xml entry is rewritten
            // below.
            EngineTests.Run(0, "-verb:sync", "-source:appHostConfig=", "-dest:package=" + P("p32.zip"));
            // Update mode lets an entry be read, deleted and added again. Disposing the archive
            // writes the changes back to the zip file.
            using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(File.Open(P("p32.zip"), FileMode.Open), System.IO.Compression.ZipArchiveMode.Update))
            {
                System.IO.Compression.ZipArchiveEntry entry = zip.GetEntry("systemInfo.xml");
                string info;
                using (StreamReader reader = new StreamReader(entry.Open()))
                {
                    info = reader.ReadToEnd();
                }
                // The old entry is deleted before a new one with the same name is created, so the
                // zip holds a single systemInfo.xml.
                entry.Delete();
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("systemInfo.xml").Open()))
                {
                    // Every processorArchitecture value becomes x86, so the package reads as
                    // coming from a 32-bit machine.
                    writer.Write(Regex.Replace(info, "processorArchitecture=\"[^\"]*\"", "processorArchitecture=\"x86\""));
                }
            }
            // XPath to the attribute checked on the restored pool after each run.
            string pool = "//applicationPools/add[@name='DefaultAppPool']/@enable32BitAppOnWin64";
            XmlDocument document = new XmlDocument();

            // With CrossPlatformRule disabled, the pool comes back without enable32BitAppOnWin64.
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("p32.zip"), "-dest:appHostConfig=", "-disableRule:CrossPlatformRule");
            document.Load(P("win", "system32", "inetsrv", "config", "applicationHost.config"));
            Assert.Null(document.SelectSingleNode(pool));
            // With the rule left enabled, the same restore sets enable32BitAppOnWin64 to true.
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("p32.zip"), "-dest:appHostConfig=");
            document.Load(P("win", "system32", "inetsrv", "config", "applicationHost.config"));
            Assert.Equal("true", document.SelectSingleNode(pool).Value);
        }

        [Fact]
        public void FrameworkConfigProvidersDumpTheirFileWithItsVersion()
        {
            foreach (string provider in new[] { "machineConfig32", "rootWebConfig32", "machineConfig64", "rootWebConfig64" })
            {
                // Each of the four providers is dumped at / with NetFxVersion 4.0. The dump must
                // show version="4.0" after the provider name and path.
                Assert.Contains(provider + " / version=\"4.0\"", EngineTests.Run(0, "-verb:dump", "-source:" + provider + "=/,NetFxVersion=4.0"));
            }
        }
    }
}
