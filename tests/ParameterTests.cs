using System;
using System.IO;
using System.Linq;
using Deployment.Options;
using Deployment.Session;
using fy;
using SyncRules;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Parameter entries of kind TextFile rewrite the content of the files their scope names.
    /// </summary>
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
            SyncRule entry = new SyncRule("TextFile", @"web\.config$", "server=old", null);

            SyncItem changed;
            string warning;
            string trace;
            bool applied = entry.ApplyTo(null, file, "server=new", out changed, out warning, out trace);

            Assert.True(applied);
            Assert.Null(warning);
            Assert.Equal("server=new;db=shop", Content(changed));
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

            Assert.False(applied);
            Assert.Null(changed);
            Assert.Equal("server=old;db=shop", Content(file));
        }
    }
}
