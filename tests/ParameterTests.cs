/*
 * Checks parameter entries in two ways. SyncRule is applied directly to a file item built over a
 * temp folder, and packages made through EngineTests.Run get a parameters.xml added before they
 * are synced back. A TextFile entry rewrites the content matched by its expression in files whose
 * path matches its scope; it returns a changed copy and leaves the original item as it was.
 * ProviderPath entries send a stored folder to the parameter's value when the destination is auto,
 * and DeploymentObjectAttribute entries set the attribute their match selects. Dispose deletes the
 * root only if a test created it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Deployment.Options;
using Deployment.Session;
using fy;
using SyncRules;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Parameter entries of kind TextFile rewrite the content of the files their scope names;
    /// ProviderPath and DeploymentObjectAttribute entries of a package change a path and an
    /// attribute.
    /// </summary>
    [Collection("Registry")]
    public class ParameterTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "parameters-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        /// <summary>
        /// The file item of a folder holding one file, web.config, with the given text.
        /// </summary>
        private SyncItem WebConfig(string text)
        {
            Directory.CreateDirectory(_root);
            File.WriteAllText(Path.Combine(_root, "web.config"), text);
            DeploymentContext context = new DeploymentContext(new DeploymentOptions(), null);
            SyncItem folder = SyncItem.Create(new xq.ProviderFilter(null, context, null, _root, new hf.ProviderFolder(_root)), true);
            // Single throws unless the folder yields exactly one child, so the root must hold only
            // web.config when this is called.
            return folder.GetChildren().Single();
        }

        private static string Content(SyncItem item)
        {
            using (StreamReader reader = new StreamReader(item.GetStream()))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void ATextFileEntryReplacesItsMatchInTheFileContent()
        {
            SyncItem file = WebConfig("server=old;db=shop");
            // Kind TextFile; the scope web\.config$ is tested against the file's path and
            // server=old against its content.
            SyncRule entry = new SyncRule("TextFile", @"web\.config$", "server=old", null);

            SyncItem changed;
            string warning;
            string trace;
            // server=new replaces each match, so server=old;db=shop becomes server=new;db=shop in
            // the returned item.
            bool applied = entry.ApplyTo(null, file, "server=new", out changed, out warning, out trace);

            Assert.True(applied);
            Assert.Null(warning);
            Assert.Equal("server=new;db=shop", Content(changed));
            // The original item still reads the old text, so the change lives only in the returned
            // copy.
            Assert.Equal("server=old;db=shop", Content(file));
        }

        [Fact]
        public void AnEntryWhoseScopeDoesNotMatchLeavesTheFileAlone()
        {
            SyncItem file = WebConfig("server=old;db=shop");
            SyncRule entry = new SyncRule("TextFile", @"app\.config$", "server=old", null);

            SyncItem changed;
            string warning;
            string trace;
            bool applied = entry.ApplyTo(null, file, "server=new", out changed, out warning, out trace);

            // app\.config$ does not match a path ending in web.config, so ApplyTo returns false,
            // gives no item and leaves the content as it was.
            Assert.False(applied);
            Assert.Null(changed);
            Assert.Equal("server=old;db=shop", Content(file));
        }

        /// <summary>
        /// Syncs the source into a package under the root and adds a parameters.xml holding the
        /// parameter.
        /// </summary>
        private string Package(string source, string parameter)
        {
            Directory.CreateDirectory(_root);
            string package = Path.Combine(_root, "p.zip");
            EngineTests.Run(0, "-verb:sync", "-source:" + source, "-dest:package=" + package);
            // Update mode lets the entry be added to the zip the sync just wrote. Writer and
            // archive are disposed before returning, so the file is complete for the next run.
            using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(File.Open(package, FileMode.Open), ZipArchiveMode.Update))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("parameters.xml").Open()))
            {
                writer.Write("<parameters>" + parameter + "</parameters>");
            }
            return package;
        }

        [Fact]
        public void AProviderPathEntrySendsAStoredFolderElsewhereThroughAuto()
        {
            Directory.CreateDirectory(Path.Combine(_root, "site"));
            File.WriteAllText(Path.Combine(_root, "site", "a.txt"), "hello");
            string package = Package("dirPath=" + Path.Combine(_root, "site"), "<parameter name=\"Target\" defaultValue=\"" + Path.Combine(_root, "other")
                + "\"><parameterEntry kind=\"ProviderPath\" scope=\"dirPath\" match=\".*\" /></parameter>");
            // The source folder is removed, so restored files can only arrive through the
            // parameter's path.
            Directory.Delete(Path.Combine(_root, "site"), true);
            // -dest:auto takes its target from the package. The output must not warn that the
            // entry applied nowhere, and the file must land in other while site stays absent.
            Assert.DoesNotContain("ParameterEntryNotApplicableAnywhere", EngineTests.Run(0, "-verb:sync", "-source:package=" + package, "-dest:auto"));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(_root, "other", "a.txt")));
            Assert.False(Directory.Exists(Path.Combine(_root, "site")));
        }

        [Fact]
        public void ADeploymentObjectAttributeEntrySetsTheApplicationsPool()
        {
            using (AppHostJobTests host = new AppHostJobTests())
            {
                // The entry matches any scope and sets application/@applicationPool to the
                // default, OtherPool.
                string package = Package("appHostConfig=Site A", "<parameter name=\"Pool\" defaultValue=\"OtherPool\">"
                    + "<parameterEntry kind=\"DeploymentObjectAttribute\" scope=\".*\" match=\"application/@applicationPool\" /></parameter>");
                EngineTests.Run(0, "-verb:sync", "-source:package=" + package, "-dest:appHostConfig=Site C");
                Assert.Equal("OtherPool", host.Site("Site C").SelectSingleNode("application/@applicationPool").Value);
                // The virtual directory's physical path is expected to stay host.P("www") after
                // the sync into Site C.
                Assert.Equal(host.P("www"), host.Site("Site C").SelectSingleNode("application/virtualDirectory/@physicalPath").Value);
            }
        }
    }
}
