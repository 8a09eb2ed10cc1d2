/*
 * Drives the registry providers through the command-line engine against real keys under the
 * current user and the classes root, then reads the registry back to check what each sync, dump or
 * failure left. Every test starts from the same key A, which the constructor builds with one value
 * of each registry kind and a Sub subkey, and Dispose removes every key the tests create. The
 * Registry collection keeps xUnit from running these tests in parallel with each other, since they
 * all share the same fixed key paths.
 */
using System;
using System.IO;
using System.Xml.XPath;
using Deployment.Options;
using Deployment.Session;
using DorvoDex;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The registry jobs of dorvodex, run through Main on this machine's registry.
    /// </summary>
    [Collection("Registry")]
    public class RegistryJobTests : IDisposable
    {
        /// <summary>
        /// Relative path under HKEY_CURRENT_USER that every test key lives beneath; Hkcu is the
        /// same path in the hive-qualified form that the regKey and regValue providers take on the
        /// command line.
        /// </summary>
        private const string Root = @"Software\DorvoDexRegistryJobTests";
        private const string Hkcu = @"HKEY_CURRENT_USER\" + Root;
        private const string Clsid = "{0D0E0A0B-1111-2222-3333-444455556666}";
        private const string CopyClsid = "{0D0E0A0B-1111-2222-3333-444455557777}";

        public RegistryJobTests()
        {
            // Clearing first removes keys that an earlier run left behind, so A always starts with
            // exactly these values and B and C are absent.
            Dispose();
            using (RegistryKey a = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Root + @"\A"))
            {
                a.SetValue("Text", "hello", RegistryValueKind.String);
                a.SetValue("Expandable", "%HOME%/bin", RegistryValueKind.ExpandString);
                // Lines holds an empty entry in the middle and LeadingEmpty holds one at the
                // front, so the copy test can check that empty strings survive at their positions.
                a.SetValue("Lines", new[] { "one", "", "three" }, RegistryValueKind.MultiString);
                a.SetValue("LeadingEmpty", new[] { "", "two" }, RegistryValueKind.MultiString);
                a.SetValue("Number", 42, RegistryValueKind.DWord);
                // 1L << 40 is beyond the DWORD range, so this value only round-trips if it is
                // written back as a QWORD.
                a.SetValue("Large", 1L << 40, RegistryValueKind.QWord);
                a.SetValue("Bytes", new byte[] { 1, 2, 3 }, RegistryValueKind.Binary);
                using (RegistryKey sub = a.CreateSubKey("Sub"))
                {
                    sub.SetValue("Inner", "deep");
                }
            }
        }

        public void Dispose()
        {
            // Passing false makes each delete a no-op when the key is missing, which the
            // constructor relies on when it calls this before any key exists.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(Root, false);
            Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + Clsid, false);
            Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + CopyClsid, false);
        }

        [Fact]
        public void RegKeyCopiesValuesOfEachKindAndSubkeysAndDeletesWhatTheSourceLacks()
        {
            using (RegistryKey b = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Root + @"\B"))
            {
                b.SetValue("OnlyHere", "gone");
            }

            // B starts with one value that A lacks, so the sync must report exactly one deletion.
            Assert.Contains("objectsDeleted=\"1\"", EngineTests.Run(0, "-verb:sync", @"-source:regKey=" + Hkcu + @"\A", @"-dest:regKey=" + Hkcu + @"\B"));

            using (RegistryKey b = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Root + @"\B"))
            {
                Assert.Equal("hello", b.GetValue("Text"));
                Assert.Equal(RegistryValueKind.ExpandString, b.GetValueKind("Expandable"));
                // DoNotExpandEnvironmentNames reads the raw text; without it the %HOME% reference
                // would be expanded on read and the comparison would depend on the environment.
                Assert.Equal("%HOME%/bin", b.GetValue("Expandable", null, RegistryValueOptions.DoNotExpandEnvironmentNames));
                Assert.Equal(RegistryValueKind.MultiString, b.GetValueKind("Lines"));
                // Filtering out empties checks the non-empty entries and their order, and the next
                // line checks the count of 3, which shows the middle empty string was kept too.
                Assert.Equal(new[] { "one", "three" }, Array.FindAll((string[])b.GetValue("Lines"), s => !string.IsNullOrEmpty(s)));
                Assert.Equal(3, ((string[])b.GetValue("Lines")).Length);
                Assert.Equal("two", ((string[])b.GetValue("LeadingEmpty"))[1]);
                Assert.Equal(42, b.GetValue("Number"));
                Assert.Equal(1L << 40, b.GetValue("Large"));
                Assert.Equal(new byte[] { 1, 2, 3 }, b.GetValue("Bytes"));
                Assert.Null(b.GetValue("OnlyHere"));
                Assert.Equal("deep", Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Root + @"\B\Sub").GetValue("Inner"));
            }

            Assert.Contains("objectsAdded=\"0\" objectsDeleted=\"0\" objectsUpdated=\"0\"", EngineTests.Run(0, "-verb:sync", @"-source:regKey=" + Hkcu + @"\A", @"-dest:regKey=" + Hkcu + @"\B"));
            string dump = EngineTests.Run(0, "-verb:dump", @"-source:regKey=" + Hkcu + @"\B");
            Assert.Contains("regValue " + Hkcu + @"\B\Number", dump);
            // Compared ignoring case because the dump may spell the subkey differently from Sub as
            // it was created.
            Assert.Contains("regValue " + Hkcu + @"\B\sub\Inner", dump, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void AKeysPackageSyncedOntoTheKeyTwiceKeepsItsSubkeys()
        {
            // A unique temp file name per run keeps packages from colliding; the finally block
            // removes it.
            string package = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N") + ".zip");
            EngineTests.Run(0, "-verb:sync", @"-source:regKey=" + Hkcu + @"\A", "-dest:package=" + package);
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    // Syncing the package back onto the key it came from must change nothing on
                    // both passes, and the subkey must still be there afterwards.
                    Assert.Contains("objectsAdded=\"0\" objectsDeleted=\"0\"", EngineTests.Run(0, "-verb:sync", "-source:package=" + package, @"-dest:regKey=" + Hkcu + @"\A"));
                }
                Assert.Equal("deep", Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Root + @"\A\Sub").GetValue("Inner"));
            }
            finally
            {
                File.Delete(package);
            }
        }

        [Fact]
        public void AKeyThatDoesNotExistFails()
        {
            EngineTests.Run(1, "-verb:dump", @"-source:regKey=" + Hkcu + @"\Missing");
            EngineTests.Run(1, "-verb:sync", @"-source:regKey=" + Hkcu + @"\Missing", @"-dest:regKey=" + Hkcu + @"\B");
            Assert.Null(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Root + @"\B"));
        }

        [Fact]
        public void RegValueCopiesOneValue()
        {
            EngineTests.Run(0, "-verb:sync", @"-source:regValue=" + Hkcu + @"\A\Number", @"-dest:regValue=" + Hkcu + @"\C\Number");
            using (RegistryKey c = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Root + @"\C"))
            {
                Assert.Equal(42, c.GetValue("Number"));
                Assert.Equal(new[] { "Number" }, c.GetValueNames());
            }
        }

        [Fact]
        public void ComObjectsCopyAClassRegistrationUnderClsid()
        {
            using (RegistryKey cls = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"CLSID\" + Clsid))
            using (RegistryKey server = cls.CreateSubKey("InprocServer32"))
            {
                cls.SetValue("", "Example Class");
                server.SetValue("ThreadingModel", "Both");
            }

            foreach (string provider in new[] { "comObject64", "comObject32" })
            {
                // Deleting the copy before each provider makes every run create it from nothing
                // rather than find the result of the previous run.
                Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + CopyClsid, false);
                EngineTests.Run(0, "-verb:sync", "-source:" + provider + "=" + Clsid, "-dest:" + provider + "=" + CopyClsid);
                using (RegistryKey copy = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"CLSID\" + CopyClsid))
                {
                    Assert.Equal("Example Class", copy.GetValue(""));
                    Assert.Equal("Both", copy.OpenSubKey("InprocServer32").GetValue("ThreadingModel"));
                }
            }
        }

        [Fact]
        public void SystemInfoReportsThisMachine()
        {
            Assert.StartsWith("systemInfo", EngineTests.Run(0, "-verb:dump", "-source:systemInfo"));

            DeploymentContext context = new DeploymentContext(new DeploymentOptions(), null);
            // Besides the dump, the object is also built directly from provider settings and the
            // operation is invoked on it, so its XML result can be inspected.
            fy.SyncItem item = ip.DeploymentProviderRegistry.GetObjectFromSettings(new Deployment.Settings.ProviderSettings("systemInfo"), context);
            XPathNavigator info = (XPathNavigator)new Deployment.Operations.SystemInfoOperation().Invoke(item);
            info.MoveToFirstChild();
            Assert.Equal("systemInfo", info.LocalName);
            Assert.Equal(Environment.MachineName, info.GetAttribute("machineName", string.Empty));
            // ToString(2) keeps only major and minor, for example version 6.1.7601 gives 6.1.
            Assert.Equal(Environment.OSVersion.Version.ToString(2), info.GetAttribute("osVersion", string.Empty));
            // An 8-byte pointer means a 64-bit process, so x64 is expected there and x86
            // otherwise.
            Assert.Equal(IntPtr.Size == 8 ? "x64" : "x86", info.GetAttribute("processorArchitecture", string.Empty));
            Assert.NotNull(item.GetCachedValue("SystemInfoObject"));
        }
    }
}
