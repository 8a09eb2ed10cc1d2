/*
 * Tests the auto destination at two levels: directly through AutoKeyProvider and SyncItem, and end
 * to end through EngineTests.Run. KeyedProvider is a small source object with a fixed key and last
 * write time, which BuildEntry turns into the entry that stands in for auto. The final test
 * packages a pool, changes the live config, and restores the package through auto to show that the
 * change is undone.
 */
using System;
using System.IO;
using Deployment.AutoKeys;
using Deployment.Options;
using Deployment.Session;
using fy;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The auto destination: a virtual object, and the entry the registry puts in its place for a
    /// source item.
    /// </summary>
    [Collection("Registry")]
    public class AutoTests
    {
        /// <summary>
        /// A keyed object with a last write time, standing for a source item.
        /// </summary>
        private class KeyedProvider : acp.ProviderBase
        {
            /// <summary>
            /// Returned as the value of the path key attribute, and it ends up as the entry's
            /// stream content.
            /// </summary>
            private readonly string _key;
            private readonly DateTime _lastWriteTime;

            public KeyedProvider(DeploymentContext context, string key, DateTime lastWriteTime)
                : base(context)
            {
                _key = key;
                _lastWriteTime = lastWriteTime;
            }

            public override string ProviderName
            {
                get { return "keyed"; }
            }

            /// <summary>
            /// The key attribute is named path and carries the fixed key text, whatever the object
            /// stands for.
            /// </summary>
            public override nb.AttributeData CreateKeyAttributeData()
            {
                return new nb.AttributeData("path", _key);
            }

            /// <summary>
            /// Only the last write time is reported as an attribute, so that is the only value
            /// BuildEntry can take from it besides the key.
            /// </summary>
            public override void GetAttributes(aab.AttributeWriter writer)
            {
                writer.Add(new nb.AttributeData("lastWriteTime", _lastWriteTime));
            }
        }

        /// <summary>
        /// Each call builds a fresh context from default options, so no test shares state through
        /// it.
        /// </summary>
        private static DeploymentContext NewContext()
        {
            return new DeploymentContext(new DeploymentOptions(), null);
        }

        [Fact]
        public void AutoIsVirtualAndExists()
        {
            SyncItem auto = SyncItem.Create(new AutoKeyProvider(null, NewContext()), true);

            Assert.True(auto.IsVirtual);
            Assert.True(auto.Exists);
            Assert.Equal("auto", auto.Name);
        }

        [Fact]
        public void BuildEntryKeepsThePathAndTakesThePreviousTimeAndKey()
        {
            DateTime written = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            SyncItem auto = SyncItem.Create(new AutoKeyProvider(null, NewContext()), true);
            SyncItem previous = SyncItem.Create(new KeyedProvider(NewContext(), "net start MyService", written), true);

            // The entry keeps auto's path but takes the previous item's last write time, and its
            // stream holds the previous item's key text, here the command string.
            SyncItem entry = AutoKeyProvider.BuildEntry(auto, previous);

            Assert.Equal(auto.Path, entry.Path);
            Assert.Equal(written, entry.LastWriteTimeUtc);
            Assert.True(entry.HasStream);
            using (StreamReader reader = new StreamReader(entry.GetStream()))
            {
                Assert.Equal("net start MyService", reader.ReadToEnd());
            }
        }

        [Fact]
        public void APoolsPackageThroughAutoOntoTheExistingPoolUndoesAChangedSetting()
        {
            // Unlike the class-wide setup in AppPoolJobTests, WINDIR points straight at this root,
            // so the config sits under root/system32/inetsrv/config.
            string root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));
            string config = Path.Combine(root, "system32", "inetsrv", "config");
            string file = Path.Combine(config, "applicationHost.config");
            Directory.CreateDirectory(Path.Combine(config, "schema"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppHostAdmin_schema.xml"), Path.Combine(config, "schema", "AppHostAdmin_schema.xml"));
            File.WriteAllText(file, "<configuration><configSections><sectionGroup name=\"system.applicationHost\"><section name=\"applicationPools\" /></sectionGroup></configSections>"
                + "<system.applicationHost><applicationPools><add name=\"DefaultAppPool\" managedPipelineMode=\"Integrated\" /></applicationPools></system.applicationHost></configuration>");
            string windir = Environment.GetEnvironmentVariable("WINDIR");
            Environment.SetEnvironmentVariable("WINDIR", root);
            try
            {
                // The package records the pool while its pipeline mode is still Integrated.
                EngineTests.Run(0, "-verb:sync", "-source:appPoolConfig=DefaultAppPool", "-dest:package=" + Path.Combine(root, "p.zip"));
                File.WriteAllText(file, File.ReadAllText(file).Replace("Integrated", "Classic"));
                // Restoring through auto writes the packaged setting back onto the existing pool,
                // undoing the switch to Classic.
                EngineTests.Run(0, "-verb:sync", "-source:package=" + Path.Combine(root, "p.zip"), "-dest:auto");
                Assert.Contains("managedPipelineMode=\"Integrated\"", File.ReadAllText(file));
            }
            finally
            {
                Environment.SetEnvironmentVariable("WINDIR", windir);
                Directory.Delete(root, true);
            }
        }
    }
}
