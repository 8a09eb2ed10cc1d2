/*
 * Tests the setAcl job by running the engine's command line through EngineTests.Run with an
 * expected exit code, then reading the resulting POSIX ACL with getfacl and searching its text for
 * whole entry lines. Each instance owns a unique temporary root that Dispose deletes recursively,
 * so every test works in a fresh tree. The site-path test points WINDIR at a config tree it writes
 * under that root, puts an IIS major version in the registry and clears a cached version field by
 * reflection, then restores all three. The Registry collection keeps these tests from running
 * alongside other classes that write the registry.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// setAcl through dorvodex: the folder or file is made and the user's access set as a POSIX
    /// ACL entry (setfacl), read back with getfacl.
    /// </summary>
    [Collection("Registry")]
    public class SetAclJobTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" format (32 hex digits, no dashes) gives each instance its own folder,
        /// and xUnit builds a new instance for every test.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Recursive delete removes everything the test made; it throws if _root was never
            // created, so each test must create something under it.
            Directory.Delete(_root, true);
        }

        private static string GetFacl(string path)
        {
            // -p keeps the leading slash on absolute paths in getfacl's output, and the quotes
            // keep a path with spaces as one argument.
            ProcessStartInfo start = new ProcessStartInfo("getfacl", "-p \"" + path + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process getfacl = Process.Start(start))
            {
                // All output is read before WaitForExit so the child can't block on a full pipe
                // while this process waits for it to exit.
                string acl = getfacl.StandardOutput.ReadToEnd();
                getfacl.WaitForExit();
                return acl;
            }
        }

        [Fact]
        public void SetAclCreatesTheFolderAndGivesTheUserReadAndExecute()
        {
            string folder = Path.Combine(_root, "new");
            EngineTests.Run(0, "-verb:sync", "-source:setAcl", "-dest:setAcl=" + folder + ",setAclUser=nobody,setAclAccess=ReadAndExecute");
            Assert.True(Directory.Exists(folder));
            string acl = GetFacl(folder);
            // The newlines on both sides make each match a whole line, and the default: line shows
            // the folder also carries the entry as a default for children made in it later.
            Assert.Contains("\nuser:nobody:r-x\n", acl);
            Assert.Contains("\ndefault:user:nobody:r-x\n", acl);
        }

        [Fact]
        public void TheUserGetsTheAccessNamedInPlaceOfWhatItHad()
        {
            string folder = Path.Combine(_root, "f");
            EngineTests.Run(0, "-verb:sync", "-source:setAcl", "-dest:setAcl=" + folder + ",setAclUser=nobody,setAclAccess=Read");
            Assert.Contains("\nuser:nobody:r--\n", GetFacl(folder));
            // A second run on the same folder with Modify, which shows up as rwx; the checks below
            // show the entry was replaced rather than joined by a second one.
            EngineTests.Run(0, "-verb:sync", "-source:setAcl", "-dest:setAcl=" + folder + ",setAclUser=nobody,setAclAccess=Modify");
            string acl = GetFacl(folder);
            Assert.Contains("\nuser:nobody:rwx\n", acl);
            Assert.Contains("\ndefault:user:nobody:rwx\n", acl);
            // No r-- may remain anywhere, so the earlier Read entry is gone from both the access
            // and default lists.
            Assert.DoesNotContain("r--", acl.Replace("group::r-x", ""));

            // A file (setAclResourceType) is made empty and takes no default entry.
            string file = Path.Combine(_root, "f.txt");
            EngineTests.Run(0, "-verb:sync", "-source:setAcl", "-dest:setAcl=" + file + ",setAclUser=nobody,setAclAccess=Read,setAclResourceType=AppPool");
            Assert.Equal(0, new FileInfo(file).Length);
            acl = GetFacl(file);
            Assert.Contains("\nuser:nobody:r--\n", acl);
            // A file can't hold a default ACL, so no "default:" text may appear at all.
            Assert.DoesNotContain("default:", acl);

            // A physical path needs the user named.
            Assert.Contains("ParameterRequiredWithPhysicalPath", EngineTests.Run(1, "-verb:sync", "-source:setAcl", "-dest:setAcl=" + Path.Combine(_root, "g")));
        }

        [Fact]
        public void ASitePathGivesAccessToTheAnonymousUserOrThePoolIdentity()
        {
            // The registry key whose MajorVersion is written below; the finally block deletes it
            // again.
            const string inetStp = @"SOFTWARE\Microsoft\InetStp";
            string windir = Environment.GetEnvironmentVariable("WINDIR");
            // Handle on the private static s_iisMajorVersion field; it is set to null before the
            // runs and again in finally, so no value stored there carries over into or out of this
            // test.
            System.Reflection.FieldInfo cached = typeof(App.IisVersions.IisVersionChecks).GetField("s_iisMajorVersion", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // Mirrors the system32\inetsrv\config layout under _root/win, which becomes WINDIR
            // below, so the engine finds applicationHost.config and its schema folder here.
            string config = Path.Combine(_root, "win", "system32", "inetsrv", "config");
            string www = Path.Combine(_root, "www");
            Directory.CreateDirectory(Path.Combine(config, "schema"));
            Directory.CreateDirectory(www);
            foreach (string schema in new[] { "AppHostAdmin_schema.xml", "AnonymousAuthentication_schema.xml" })
            {
                // The schema files are taken from the test's output folder, so they must be
                // deployed beside the test assembly.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, schema), Path.Combine(config, "schema", schema));
            }
            // Pool P runs as the specific user daemon, Site A uses pool P with its root virtual
            // directory mapped to www, and the location block names nobody as the anonymous user;
            // the two runs below expect these two users in turn.
            File.WriteAllText(Path.Combine(config, "applicationHost.config"), "<configuration><system.applicationHost><applicationPools><add name=\"P\">"
                + "<processModel identityType=\"SpecificUser\" userName=\"daemon\" /></add></applicationPools><sites><site name=\"Site A\" id=\"1\">"
                + "<application path=\"/\" applicationPool=\"P\"><virtualDirectory path=\"/\" physicalPath=\"" + www + "\" /></application></site></sites>"
                + "</system.applicationHost><location path=\"Site A\"><system.webServer><security><authentication><anonymousAuthentication userName=\"nobody\" />"
                + "</authentication></security></system.webServer></location></configuration>");
            // The old value was saved in windir; if WINDIR was unset, restoring null removes the
            // variable again.
            Environment.SetEnvironmentVariable("WINDIR", Path.Combine(_root, "win"));
            try
            {
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(inetStp))
                {
                    key.SetValue("MajorVersion", 10, RegistryValueKind.DWord);
                }
                cached.SetValue(null, null);
                // The destination is a site name rather than a path, and
                // anonymousAuthenticationUser resolves to nobody from the location block, so www
                // gets nobody:r--.
                EngineTests.Run(0, "-verb:sync", "-source:setAcl", "-dest:setAcl=Site A,setAclUser=anonymousAuthenticationUser,setAclAccess=Read");
                Assert.Contains("\nuser:nobody:r--\n", GetFacl(www));
                // With no setAclUser, the identity of pool P, daemon, is given r-x.
                EngineTests.Run(0, "-verb:sync", "-source:setAcl", "-dest:setAcl=Site A,setAclAccess=ReadAndExecute");
                Assert.Contains("\nuser:daemon:r-x\n", GetFacl(www));
            }
            finally
            {
                Environment.SetEnvironmentVariable("WINDIR", windir);
                // false means no exception if the key is already gone.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(inetStp, false);
                cached.SetValue(null, null);
            }
        }
    }
}
