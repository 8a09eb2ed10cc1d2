/*
 * Drives the tool's Main through EngineTests.Run, as a command line would, against folders under a
 * fresh temp root. Manifest sources and destinations pair folders by position, method verbs run on
 * a source, and skip directives come either from the machine registry or from a settings section
 * forced into a static field by reflection. The constructor builds each test's root and Dispose
 * removes it. Tests that swap a static field or write the registry restore the old state in a
 * finally block, so a failing assertion still leaves later tests the state they expect.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.XPath;
using DorvoDex;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests that write the machine registry's skip directives, which every sync reads: they run
    /// after the others, one at a time.
    /// </summary>
    [CollectionDefinition("Registry writers", DisableParallelization = true)]
    public class RegistryWritersCollection
    {
    }

    /// <summary>
    /// Manifests, method verbs and skip directives, run through Main as a user runs them.
    /// </summary>
    [Collection("Registry writers")]
    public class ManifestTests : IDisposable
    {
        /// <summary>
        /// Skip directives are written as subkeys below this HKLM path. The whole tree is deleted
        /// afterwards, which removes anything else stored under it too.
        /// </summary>
        private const string KeyPath = @"Software\Microsoft\IIS Extensions\DorvoDex\3";

        /// <summary>
        /// A GUID-named folder keeps test classes running at once from sharing files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));

        public ManifestTests()
        {
            // Every test starts from A holding a.txt and sub/b.txt, and B holding c.txt. The two
            // files in A are five bytes each and c.txt is five bytes too, which the size-based
            // skip test relies on.
            Directory.CreateDirectory(Path.Combine(_root, "A", "sub"));
            Directory.CreateDirectory(Path.Combine(_root, "B"));
            File.WriteAllText(Path.Combine(_root, "A", "a.txt"), "hello");
            File.WriteAllText(Path.Combine(_root, "A", "sub", "b.txt"), "world");
            File.WriteAllText(Path.Combine(_root, "B", "c.txt"), "other");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Builds a path under the root: P("A", "sub", "b.txt") gives &lt;root&gt;/A/sub/b.txt.
        /// </summary>
        private string P(params string[] parts)
        {
            return Path.Combine(_root, Path.Combine(parts));
        }

        /// <summary>
        /// Writes a manifest listing two folders as dirPath entries in order. A sync pairs them by
        /// position, so the first source folder goes into the first destination folder.
        /// </summary>
        private string Manifest(string name, string first, string second)
        {
            File.WriteAllText(P(name), "<m><dirPath path=\"" + P(first) + "\"/><dirPath path=\"" + P(second) + "\"/></m>");
            return P(name);
        }

        [Fact]
        public void AManifestOfTwoFoldersSyncsEachIntoItsCounterpartAndDumpsBoth()
        {
            string source = Manifest("m.xml", "A", "B");
            string destination = Manifest("m2.xml", "C", "D");

            // C and D do not exist yet. The sync creates them, and D receives only B's content,
            // never A's.
            EngineTests.Run(0, "-verb:sync", "-source:manifest=" + source, "-dest:manifest=" + destination);
            Assert.Equal("world", File.ReadAllText(P("C", "sub", "b.txt")));
            Assert.Equal("other", File.ReadAllText(P("D", "c.txt")));
            Assert.False(File.Exists(P("D", "a.txt")));
            // A second identical sync must report nothing added, deleted or updated, which shows
            // the first one left the destinations equal to the sources.
            Assert.Contains("objectsAdded=\"0\" objectsDeleted=\"0\" objectsUpdated=\"0\"", EngineTests.Run(0, "-verb:sync", "-source:manifest=" + source, "-dest:manifest=" + destination));

            string dump = EngineTests.Run(0, "-verb:dump", "-source:manifest=" + source);
            Assert.Contains("filePath " + P("A", "sub", "b.txt"), dump);
            Assert.Contains("filePath " + P("B", "c.txt"), dump);
        }

        [Fact]
        public void MethodVerbsRunOnTheSource()
        {
            Assert.Contains("<systemInfo ", EngineTests.Run(0, "-verb:getSystemInfo", "-source:dirPath=" + P("A")));
            // getParameters on a bare folder is run expecting the failing outcome, unlike
            // getSystemInfo on the same folder.
            EngineTests.Run(1, "-verb:getParameters", "-source:dirPath=" + P("A"));
        }

        [Fact]
        public void ARegistrySkipDirectiveLeavesTheMatchingFileOut()
        {
            try
            {
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(KeyPath + @"\SkipDirectives\noA"))
                {
                    key.SetValue("objectName", "filePath");
                    // The value is used as a regular expression, so Regex.Escape keeps the dots
                    // and separators of the path literal.
                    key.SetValue("absPath", System.Text.RegularExpressions.Regex.Escape(P("A", "a.txt")));
                    key.SetValue("enabled", "true");
                }
                EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("E"));
                Assert.False(File.Exists(P("E", "a.txt")));
                Assert.True(File.Exists(P("E", "sub", "b.txt")));
            }
            finally
            {
                // The false argument keeps cleanup from throwing when the key is already gone.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
            }
        }

        [Fact]
        public void ASettingsFileSkipDirectiveWithACommentLeavesOutTheFilesOfTheNamedAttribute()
        {
            File.WriteAllText(P("A", "c.txt"), "hi");
            // The rule drops every file whose size matches ^5$: a.txt ("hello") and sub/b.txt
            // ("world") are left out, while c.txt ("hi", 2 bytes) is copied. The XML comment
            // inside the directive must be passed over rather than read as a rule.
            XPathNavigator section = new XPathDocument(new StringReader("<skipDirectives><skipDirective name=\"noFiveBytes\"><!-- hello and world -->"
                + "<skip objectName=\"filePath\" attributeName=\"size\" attributeValue=\"^5$\"/></skipDirective></skipDirectives>")).CreateNavigator();
            // Moves from the document onto the skipDirectives element, so the field receives the
            // section element itself.
            section.MoveToFirstChild();
            FieldInfo field = typeof(ip.DeploymentProviderRegistry).GetField("_skipDirectives", BindingFlags.Static | BindingFlags.NonPublic);
            object saved = field.GetValue(null);
            // The private static field is replaced for the whole process until the finally block
            // puts the saved value back.
            field.SetValue(null, section);
            try
            {
                EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("E"));
                Assert.False(File.Exists(P("E", "a.txt")));
                Assert.True(File.Exists(P("E", "c.txt")));
            }
            finally
            {
                field.SetValue(null, saved);
            }
        }

        [Fact]
        public void ADeclaredProviderIntoAPackageAndBackOutRestoresADeletedFile()
        {
            // Declares a provider named siteFiles whose body is dirPath A, so it can then be named
            // as -source:siteFiles or -dest:siteFiles.
            XPathNavigator section = new XPathDocument(new StringReader("<providerFactories><provider name=\"siteFiles\"><dirPath path=\"" + P("A") + "\"/></provider></providerFactories>")).CreateNavigator();
            section.MoveToFirstChild();
            var factories = new jb.ProviderFactoryCollection();
            factories.Initialize(section, "dorvodex.exe.configSettings");
            FieldInfo field = typeof(ip.DeploymentProviderRegistry).GetField("_providerFactories", BindingFlags.Static | BindingFlags.NonPublic);
            object saved = field.GetValue(null);
            field.SetValue(null, factories);
            try
            {
                // The folder is packaged, b.txt is deleted, and the package is synced back into
                // the declared provider. The restored file shows the name reaches folder A in both
                // directions.
                EngineTests.Run(0, "-verb:sync", "-source:siteFiles", "-dest:package=" + P("p.zip"));
                File.Delete(P("A", "sub", "b.txt"));
                EngineTests.Run(0, "-verb:sync", "-source:package=" + P("p.zip"), "-dest:siteFiles");
                Assert.Equal("world", File.ReadAllText(P("A", "sub", "b.txt")));
            }
            finally
            {
                field.SetValue(null, saved);
            }
        }
    }
}
