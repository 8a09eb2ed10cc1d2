/*
 * Runs the tool's dirPath, filePath, contentPath and package jobs end to end through Program.Main,
 * and checks both the files left on disk and the counters in the printed syncResults. The
 * constructor builds folder A, holding a.txt ("hello") and sub\b.txt ("world"), under a per-test
 * temp root. Run is shared with the certificate and database tests.
 */
using System;
using System.IO;
using System.Linq;
using DorvoDex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The jobs of dorvodex, run through Main as a user runs them.
    /// </summary>
    public class EngineTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));

        public EngineTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "A", "sub"));
            File.WriteAllText(Path.Combine(_root, "A", "a.txt"), "hello");
            File.WriteAllText(Path.Combine(_root, "A", "sub", "b.txt"), "world");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Runs dorvodex's Main with the arguments, checks its exit code and returns what it wrote.
        /// </summary>
        internal static string Run(int expectedExitCode, params string[] args)
        {
            // The original writers are saved so the finally block can put them back even when the
            // exit-code assertion throws.
            TextWriter output = Console.Out;
            TextWriter error = Console.Error;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            // Standard output and standard error go to the same writer, so the returned text
            // includes error messages such as DeleteObjectDoesNotExist.
            Console.SetError(captured);
            try
            {
                Assert.Equal(expectedExitCode, Program.Main(args));
            }
            finally
            {
                Console.SetOut(output);
                Console.SetError(error);
            }
            return captured.ToString();
        }

        private string P(params string[] parts)
        {
            return Path.Combine(_root, Path.Combine(parts));
        }

        [Fact]
        public void DirPathSyncMakesTheDestinationMatchAndCountsTheChanges()
        {
            string first = Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("B"));
            // Four objects are added: the root folder, sub, a.txt and b.txt.
            Assert.Contains("objectsAdded=\"4\"", first);
            // 10 bytes is "hello" (5) plus "world" (5).
            Assert.Contains("bytesCopied=\"10\"", first);
            Assert.Equal("world", File.ReadAllText(P("B", "sub", "b.txt")));

            Assert.Contains("objectsAdded=\"0\" objectsDeleted=\"0\" objectsUpdated=\"0\"", Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("B")));

            File.WriteAllText(P("A", "a.txt"), "changed");
            // The new content is 7 bytes against B's 5, and the fixed write time differs from B's
            // copy, so a.txt counts as one update.
            File.SetLastWriteTimeUtc(P("A", "a.txt"), new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            // only.txt exists only at the destination, so the sync deletes it and objectsDeleted
            // becomes 1.
            File.WriteAllText(P("B", "only.txt"), "x");
            string third = Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("B"));
            Assert.Contains("objectsDeleted=\"1\" objectsUpdated=\"1\"", third);
            Assert.Equal("changed", File.ReadAllText(P("B", "a.txt")));
            Assert.False(File.Exists(P("B", "only.txt")));
        }

        [Fact]
        public void FilePathAndContentPathSyncOneFileAndAFolder()
        {
            Run(0, "-verb:sync", "-source:filePath=" + P("A", "a.txt"), "-dest:filePath=" + P("c.txt"));
            Assert.Equal("hello", File.ReadAllText(P("c.txt")));

            Run(0, "-verb:sync", "-source:contentPath=" + P("A"), "-dest:contentPath=" + P("D"));
            Assert.Equal("world", File.ReadAllText(P("D", "sub", "b.txt")));
        }

        [Fact]
        public void DumpListsTheTree()
        {
            string dump = Run(0, "-verb:dump", "-source:dirPath=" + P("A"));
            Assert.Contains("dirPath " + P("A", "sub"), dump);
            Assert.Contains("filePath " + P("A", "sub", "b.txt"), dump);
        }

        [Fact]
        public void SkipLeavesTheMatchingFileOut()
        {
            // absolutePath is a regular expression: a\.txt$ matches the path of a.txt but not
            // b.txt, so only a.txt is left out.
            Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("E"), "-skip:objectName=filePath,absolutePath=a\\.txt$");
            Assert.False(File.Exists(P("E", "a.txt")));
            Assert.True(File.Exists(P("E", "sub", "b.txt")));
        }

        [Fact]
        public void DeleteRemovesTheDestinationAndFailsOnAMissingOne()
        {
            Run(0, "-verb:delete", "-dest:dirPath=" + P("A"));
            Assert.False(Directory.Exists(P("A")));
            // The second delete finds nothing to delete. It exits 1 and names the error in its
            // output.
            Assert.Contains("DeleteObjectDoesNotExist", Run(1, "-verb:delete", "-dest:dirPath=" + P("A")));
        }

        [Fact]
        public void WhatIfPrintsTheChangesOfTheSyncAndWritesNothing()
        {
            string[] sync = { "-verb:sync", "-source:dirPath=" + P("A"), "-dest:package=" + P("p.zip") };
            // With -whatif the sync computes its changes, but the package file is never created.
            Run(0, sync.Concat(new[] { "-whatif" }).ToArray());
            Assert.False(File.Exists(P("p.zip")));
            Run(0, sync);
            File.WriteAllText(P("A", "new.txt"), "x");
            // The stored package bytes are kept so the later -whatif run can be shown to leave the
            // file byte-for-byte unchanged.
            byte[] stored = File.ReadAllBytes(P("p.zip"));
            string[] changes = sync.Concat(new[] { "-declareParam:name=P,kind=TextFile,scope=a\\.txt$,match=hello" }).ToArray();
            string preview = Run(0, changes.Concat(new[] { "-whatif" }).ToArray());
            Assert.Equal(stored, File.ReadAllBytes(P("p.zip")));
            // The real run's output must end with the preview's text from <syncResults onward, so
            // -whatif reports the same counts the real sync then produces.
            Assert.EndsWith(preview.Substring(preview.IndexOf("<syncResults")), Run(0, changes));
        }

        [Fact]
        public void UseChecksumUpdatesAFileOfOtherContentButNotOneOfOtherTime()
        {
            Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("B"));
            // "jello" has the same length as "hello", and the next line copies A's write time, so
            // size and time alone cannot tell the files apart.
            File.WriteAllText(P("B", "a.txt"), "jello");
            File.SetLastWriteTimeUtc(P("B", "a.txt"), File.GetLastWriteTimeUtc(P("A", "a.txt")));
            DateTime other = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // b.txt keeps equal content but gets a different time. With -useChecksum it must not
            // count as changed.
            File.SetLastWriteTimeUtc(P("B", "sub", "b.txt"), other);

            Assert.Contains("objectsUpdated=\"1\"", Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("B"), "-useChecksum"));
            Assert.Equal("hello", File.ReadAllText(P("B", "a.txt")));
            // The destination time of b.txt is still the one set above, so no update touched it.
            Assert.Equal(other, File.GetLastWriteTimeUtc(P("B", "sub", "b.txt")));
        }

        [Fact]
        public void DeclareParamPutsTheParameterIntoAPackage()
        {
            // The scope regex matches only a.txt, whose content "hello" is the match, giving one
            // parameter change.
            Assert.Contains("parameterChanges=\"1\"", Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:package=" + P("p.zip"), "-declareParam:name=P,kind=TextFile,scope=a\\.txt$,match=hello"));
            Assert.Contains("<parameter name=\"P\">", Run(0, "-verb:getParameters", "-source:package=" + P("p.zip")));
        }

        [Fact]
        public void SetParamGivesTheSourcePackagesParameterItsValue()
        {
            Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:package=" + P("p.zip"), "-declareParam:name=P,kind=TextFile,scope=a\\.txt$,match=hello");
            // A package carrying a declared parameter cannot be synced out without a value for it;
            // the run exits 1 and reports MissingSourceParameter.
            Assert.Contains("MissingSourceParameter", Run(1, "-verb:sync", "-source:package=" + P("p.zip"), "-dest:dirPath=" + P("C")));
            Run(0, "-verb:sync", "-source:package=" + P("p.zip"), "-dest:dirPath=" + P("C"), "-setParam:name=P,value=NEWVALUE");
            // a.txt held just "hello", so replacing the match leaves exactly the new value.
            Assert.Equal("NEWVALUE", File.ReadAllText(P("C", "a.txt")));
        }

        [Fact]
        public void HelpSerializesTheProvidersSettingsForTheExecutor()
        {
            string result = Run(0, "-help", "-source:dirPath", "-serialize");
            // The -serialize output is one XML element; its data attribute holds the settings in
            // StreamHelper's text form.
            string data = System.Xml.Linq.XElement.Parse(result).Attribute("data").Value;
            Assert.IsType<ach.DeploymentSetting[]>(Streams.StreamHelper.ReadValue(data));
        }

        [Fact]
        public void MissingSourceOrUnknownRuleFails()
        {
            Run(1, "-verb:sync", "-source:dirPath=" + P("missing"), "-dest:dirPath=" + P("F"));
            // The failed sync must not create the destination folder.
            Assert.False(Directory.Exists(P("F")));
            Run(1, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("F"), "-enableRule:NoSuchRule");
        }
    }
}
