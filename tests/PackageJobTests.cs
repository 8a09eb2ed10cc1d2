/*
 * Runs package and archiveDir jobs end to end through EngineTests.Run. Folder A under a fresh temp
 * root is synced into a zip package or an archive folder, dumped, given a parameters.xml, and
 * synced back out, and the tests compare the files that come back. The constructor builds A with
 * a.txt holding hello and sub/b.txt holding 1000 x characters, and Dispose removes the root. Some
 * tests add a second folder through a manifest, name the archive by a path relative to the working
 * directory, or use the site set up by an AppPoolJobTests instance.
 */
using System;
using System.IO;
using System.IO.Compression;
using DorvoDex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The package jobs of dorvodex, run through Main as a user runs them.
    /// </summary>
    public class PackageJobTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));

        public PackageJobTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "A", "sub"));
            File.WriteAllText(Path.Combine(_root, "A", "a.txt"), "hello");
            // A 1000-byte file next to a 5-byte one, so each round trip carries more than one
            // trivial payload.
            File.WriteAllText(Path.Combine(_root, "A", "sub", "b.txt"), new string('x', 1000));
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private string P(params string[] parts)
        {
            return Path.Combine(_root, Path.Combine(parts));
        }

        [Fact]
        public void DirPathToPackageAndBackGivesTheSameFiles()
        {
            EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:package=" + P("p.zip"));
            using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(File.OpenRead(P("p.zip"))))
            {
                // A package zip is expected to hold archive.xml and systemInfo.xml entries; both
                // are checked before the package is read back.
                Assert.NotNull(zip.GetEntry("archive.xml"));
                Assert.NotNull(zip.GetEntry("systemInfo.xml"));
            }

            string dump = EngineTests.Run(0, "-verb:dump", "-source:package=" + P("p.zip"));
            Assert.Contains("filePath " + P("A", "sub", "b.txt"), dump);

            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("p.zip"), "-dest:dirPath=" + P("C"));
            Assert.Equal("hello", File.ReadAllText(P("C", "a.txt")));
            Assert.Equal(new string('x', 1000), File.ReadAllText(P("C", "sub", "b.txt")));
            // Exactly two files come back, so nothing from the package's own metadata leaks into
            // the folder.
            Assert.Equal(2, Directory.GetFiles(P("C"), "*", SearchOption.AllDirectories).Length);
        }

        /// <summary>
        /// Packages A, then opens the zip in Update mode and adds a parameters.xml. Its one
        /// parameter, Greeting, defaults to goodbye and has a TextFile entry that rewrites matches
        /// of hel+o in files whose path ends in a.txt.
        /// </summary>
        private void AddParameters()
        {
            EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:package=" + P("p.zip"));
            using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(File.Open(P("p.zip"), FileMode.Open), ZipArchiveMode.Update))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("parameters.xml").Open()))
            {
                writer.Write("<parameters><parameter name=\"Greeting\" defaultValue=\"goodbye\">"
                    + "<parameterEntry kind=\"TextFile\" scope=\"a\\.txt$\" match=\"hel+o\" /></parameter></parameters>");
            }
        }

        [Fact]
        public void APackageParameterReplacesTextInASyncedFile()
        {
            AddParameters();
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("p.zip"), "-dest:dirPath=" + P("C"));
            // hello matches hel+o, so a.txt becomes goodbye. b.txt lies outside the scope and
            // keeps its 1000 x characters.
            Assert.Equal("goodbye", File.ReadAllText(P("C", "a.txt")));
            Assert.Equal(new string('x', 1000), File.ReadAllText(P("C", "sub", "b.txt")));
        }

        [Fact]
        public void GetParametersListsThePackageParameters()
        {
            AddParameters();
            string parameters = EngineTests.Run(0, "-verb:getParameters", "-source:package=" + P("p.zip"));
            Assert.Contains("name=\"Greeting\"", parameters);
            Assert.Contains("kind=\"TextFile\"", parameters);
        }

        [Fact]
        public void AManifestOfTwoFoldersGoesIntoAPackageAndBack()
        {
            Directory.CreateDirectory(P("B"));
            File.WriteAllText(P("B", "c.txt"), "bee");
            // The source manifest lists A then B and out.xml lists C then D, so A lands in C and B
            // in D.
            File.WriteAllText(P("m.xml"), "<m><dirPath path=\"" + P("A") + "\"/><dirPath path=\"" + P("B") + "\"/></m>");
            File.WriteAllText(P("out.xml"), "<m><dirPath path=\"" + P("C") + "\"/><dirPath path=\"" + P("D") + "\"/></m>");
            EngineTests.Run(0, "-verb:sync", "-source:manifest=" + P("m.xml"), "-dest:package=" + P("p.zip"));
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("p.zip"), "-dest:manifest=" + P("out.xml"));
            Assert.Equal("hello", File.ReadAllText(P("C", "a.txt")));
            Assert.Equal(new string('x', 1000), File.ReadAllText(P("C", "sub", "b.txt")));
            Assert.Equal("bee", File.ReadAllText(P("D", "c.txt")));
        }

        [Fact]
        public void DirPathToArchiveDirAndBackGivesTheSameFiles()
        {
            EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:archiveDir=" + P("D"));
            Assert.True(File.Exists(P("D", "archive.xml")));
            Assert.True(File.Exists(P("D", "systemInfo.xml")));

            EngineTests.Run(0, "-verb:sync", "-source:archiveDir=" + P("D"), "-dest:dirPath=" + P("C"));
            Assert.Equal("hello", File.ReadAllText(P("C", "a.txt")));
            Assert.Equal(new string('x', 1000), File.ReadAllText(P("C", "sub", "b.txt")));
            Assert.Equal(2, Directory.GetFiles(P("C"), "*", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void AnArchiveDirNamedByARelativePathIsSyncedAgainAndReadBack()
        {
            // The path is relative to the current working directory, not the root, which is why it
            // gets its own GUID name and its own deletion in finally.
            string relative = "arc-" + Guid.NewGuid().ToString("N");
            try
            {
                EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:archiveDir=" + relative);
                // a.txt is deleted before the second sync into the same archive folder, so reading
                // it back must give b.txt alone.
                File.Delete(P("A", "a.txt"));
                EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:archiveDir=" + relative);
                EngineTests.Run(0, "-verb:sync", "-source:archiveDir=" + relative, "-dest:dirPath=" + P("C"));
                Assert.Equal(new string('x', 1000), File.ReadAllText(P("C", "sub", "b.txt")));
                Assert.Single(Directory.GetFiles(P("C"), "*", SearchOption.AllDirectories));
            }
            finally
            {
                Directory.Delete(relative, true);
            }
        }

        [Fact]
        public void ASitesIisAppToArchiveDirAndBackGivesAnotherApplicationItsFiles()
        {
            // The instance is disposed when the block ends. Its P and Config are used to check the
            // file and the application entry written for app9.
            using (AppPoolJobTests web = new AppPoolJobTests())
            {
                EngineTests.Run(0, "-verb:sync", "-source:iisApp=Site A", "-dest:archiveDir=" + P("D"));
                EngineTests.Run(0, "-verb:sync", "-source:archiveDir=" + P("D"), "-dest:iisApp=Site A/app9");
                Assert.Equal("hello", File.ReadAllText(web.P("www", "app9", "index.html")));
                Assert.NotNull(web.Config().SelectSingleNode("//site[@name='Site A']/application[@path='/app9']"));
            }
        }

        [Fact]
        public void ASecondSyncIntoAPackageStoresTheChangedFile()
        {
            // The second sync into the existing p.zip must replace the stored b.txt rather than
            // keep the first copy.
            EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:package=" + P("p.zip"));
            File.WriteAllText(P("A", "sub", "b.txt"), "changed");
            EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:package=" + P("p.zip"));
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("p.zip"), "-dest:dirPath=" + P("C"));
            Assert.Equal("changed", File.ReadAllText(P("C", "sub", "b.txt")));
            Assert.Equal("hello", File.ReadAllText(P("C", "a.txt")));
        }

        [Fact]
        public void AFileThatIsNotAZipIsRefused()
        {
            File.WriteAllText(P("bad.zip"), "not a zip");
            // The text file is refused as a package, and the destination folder is never created.
            EngineTests.Run(1, "-verb:sync", "-source:package=" + P("bad.zip"), "-dest:dirPath=" + P("C"));
            Assert.False(Directory.Exists(P("C")));
        }
    }
}
