/*
 * Checks the folder provider in-process, without going through Main. Folder wraps a path as a root
 * SyncItem in a fresh DeploymentContext. The tests read item trees from it, sync one root into
 * another with an empty SyncRuleSet, and inspect the results. Each test builds its own folders
 * under a temp root, which Dispose removes when it exists.
 */
using System;
using System.IO;
using System.Linq;
using Deployment.Options;
using Deployment.Session;
using Deployment.Sync;
using fy;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The dirPath and filePath objects read from and written to folders under the temp folder.
    /// </summary>
    public class FileProviderTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "fileproviders-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        private string MakeFolder(string name)
        {
            string path = Path.Combine(_root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The folder as the root of a sync, in a session of its own.
        /// </summary>
        private SyncItem Folder(string path)
        {
            // A new context on every call, so the source and destination roots of a sync never
            // share a session.
            DeploymentContext context = new DeploymentContext(new DeploymentOptions(), null);
            return SyncItem.Create(new xq.ProviderFilter(null, context, null, path, new hf.ProviderFolder(path)), true);
        }

        [Fact]
        public void AFolderTreeIsReadAsItemsWithKeysPathsAndSizes()
        {
            string source = MakeFolder("source");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "abc");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "hello");

            SyncItem root = Folder(source);
            SyncItem[] children = root.GetChildren().ToArray();

            Assert.True(root.Exists);
            Assert.Equal("dirPath", root.Name);
            Assert.Equal(string.Empty, root.Path);
            // sub comes before a.txt, so folders are listed ahead of files rather than
            // alphabetically.
            Assert.Equal(new[] { "sub", "a.txt" }, children.Select(c => c.KeyAttribute.GetValue<string>()));
            Assert.Equal(new[] { "dirPath", "filePath" }, children.Select(c => c.Name));
            // Size 3 is the length of "abc"; the provider path is the full path on disk.
            Assert.Equal(3L, children[1].Attributes["size"].GetValue<long>());
            Assert.Equal(Path.Combine(source, "a.txt"), children[1].ProviderPath);

            SyncItem b = children[0].GetChildren().Single();
            // Paths are relative to the root and joined with a backslash, whatever the platform.
            Assert.Equal("sub\\b.txt", b.Path);
            Assert.Equal(5L, b.Attributes["size"].GetValue<long>());
            using (StreamReader reader = new StreamReader(b.GetStream()))
            {
                Assert.Equal("hello", reader.ReadToEnd());
            }
        }

        [Fact]
        public void AFileWrittenFromASourceItemThenMatchesItsAttributes()
        {
            string source = MakeFolder("source");
            string destination = MakeFolder("destination");
            File.WriteAllText(Path.Combine(source, "a.txt"), "some content");
            // Mono sets file times to the microsecond, so the source time is a whole second.
            File.SetLastWriteTimeUtc(Path.Combine(source, "a.txt"), new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc));

            var results = Folder(source).SyncTo(Folder(destination), new SyncRuleSet());

            Assert.Equal(1, results.ObjectsAdded);
            Assert.Equal("some content", File.ReadAllText(Path.Combine(destination, "a.txt")));
            SyncItem written = Folder(destination).GetChildren().Single();
            SyncItem original = Folder(source).GetChildren().Single();
            foreach (ml.ConfigAttribute attribute in original.Attributes)
            {
                // CompareTo returning 0 for every source attribute, write time included, is what
                // makes the second sync below find nothing to change.
                Assert.Equal(0, written.Attributes[attribute.Name].CompareTo(attribute));
            }
            Assert.Equal(0, Folder(source).SyncTo(Folder(destination), new SyncRuleSet()).TotalChanges);
        }

        [Fact]
        public void AFileOnlyOnTheDestinationIsDeleted()
        {
            string source = MakeFolder("source");
            string destination = MakeFolder("destination");
            File.WriteAllText(Path.Combine(destination, "extra.txt"), "x");
            Directory.CreateDirectory(Path.Combine(destination, "old"));
            File.WriteAllText(Path.Combine(destination, "old", "inside.txt"), "y");

            var results = Folder(source).SyncTo(Folder(destination), new SyncRuleSet());

            // Two deletions: extra.txt and the folder old. inside.txt is removed with its folder
            // and is not counted on its own.
            Assert.Equal(2, results.ObjectsDeleted);
            Assert.False(File.Exists(Path.Combine(destination, "extra.txt")));
            Assert.False(Directory.Exists(Path.Combine(destination, "old")));
        }
    }
}
