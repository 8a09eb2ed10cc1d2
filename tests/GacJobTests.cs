/*
 * Drives gacAssembly syncs and dumps against a private assembly cache. Each test gets a fresh temp
 * root, MONO_GAC_PREFIX pointing at a gac folder inside it, and libraries compiled under a unique
 * assembly name. Installs are confirmed by searching lib/mono/gac/<name>. Dispose restores the
 * variable and deletes the root.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Security.Cryptography;
using Microsoft.CSharp;
using Xunit;

namespace Tests
{
    /// <summary>
    /// gacAssembly through dorvodex, over a GAC of its own (MONO_GAC_PREFIX) that the fusion
    /// stand-in installs into with gacutil.
    /// </summary>
    [Collection("Registry")]
    public class GacJobTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor, so this captures the caller's prefix
        /// before it is overwritten, and Dispose can put it back.
        /// </summary>
        private readonly string _prefix = Environment.GetEnvironmentVariable("MONO_GAC_PREFIX");
        /// <summary>
        /// Eight hex characters of a new GUID keep each test's assembly name apart from the others
        /// in the same cache.
        /// </summary>
        private readonly string _name = "GacJob" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public GacJobTests()
        {
            Directory.CreateDirectory(_root);
            // The variable is process-wide, which is why the class joins the Registry collection
            // and does not run in parallel with the tests in that collection.
            Environment.SetEnvironmentVariable("MONO_GAC_PREFIX", Path.Combine(_root, "gac"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MONO_GAC_PREFIX", _prefix);
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Compiles a library of the test's assembly name, signed with a new key when signed.
        /// </summary>
        private string Library(bool signed)
        {
            // Signed and unsigned builds go to separate folders, so both can carry the same file
            // name.
            string file = Path.Combine(_root, signed ? "signed" : "unsigned", _name + ".dll");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            CompilerParameters parameters = new CompilerParameters { OutputAssembly = file };
            if (signed)
            {
                string key = Path.Combine(_root, "key.snk");
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
                {
                    // Exporting with the private key (true) gives the compiler a full key pair to
                    // sign with.
                    File.WriteAllBytes(key, rsa.ExportCspBlob(true));
                }
                parameters.CompilerOptions = "-keyfile:\"" + key + "\"";
            }
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, "public class C { }");
            Assert.Empty(results.Errors);
            return file;
        }

        [Fact]
        public void SyncInstallsASignedFileIntoTheGacAndCopiesItBackOut()
        {
            string file = Library(true);
            EngineTests.Run(0, "-verb:sync", "-source:gacAssembly=" + file, "-dest:gacAssembly=" + _name);
            // A single match shows that exactly one copy was placed under the assembly's folder in
            // the private cache.
            string[] installed = Directory.GetFiles(Path.Combine(_root, "gac", "lib", "mono", "gac", _name), _name + ".dll", SearchOption.AllDirectories);
            Assert.Single(installed);

            string dump = EngineTests.Run(0, "-verb:dump", "-source:gacAssembly=" + _name);
            Assert.Contains("gacAssembly " + installed[0] + " isAbsolutePath=\"False\"", dump);

            // A name synced to a full path copies the file out of the cache.
            string copy = Path.Combine(_root, "copy.dll");
            EngineTests.Run(0, "-verb:sync", "-source:gacAssembly=" + _name, "-dest:gacAssembly=" + copy);
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(copy));
        }

        [Fact]
        public void AnAssemblysPackageSyncedToGacAssemblyInstallsIt()
        {
            string package = Path.Combine(_root, "a.zip");
            // The package carries the assembly taken from the file, and the second sync installs
            // it from the package alone.
            EngineTests.Run(0, "-verb:sync", "-source:gacAssembly=" + Library(true), "-dest:package=" + package);
            EngineTests.Run(0, "-verb:sync", "-source:package=" + package, "-dest:gacAssembly=" + _name);
            Assert.Single(Directory.GetFiles(Path.Combine(_root, "gac", "lib", "mono", "gac", _name), _name + ".dll", SearchOption.AllDirectories));
        }

        [Fact]
        public void AnUnsignedFileOrANameThatMatchesNoneIsRefused()
        {
            Assert.Contains("InvalidSource", EngineTests.Run(1, "-verb:sync", "-source:gacAssembly=" + Library(false), "-dest:gacAssembly=" + _name));
            // A refused source leaves no folder for the name, so nothing was partly installed.
            Assert.False(Directory.Exists(Path.Combine(_root, "gac", "lib", "mono", "gac", _name)));
            // A dump of a name that was never installed fails as well.
            EngineTests.Run(1, "-verb:dump", "-source:gacAssembly=" + _name);

            // A cache that gacutil cannot write into fails the sync.
            File.WriteAllText(Path.Combine(_root, "file"), "");
            // Placing the prefix under a regular file means the cache directory cannot be created.
            Environment.SetEnvironmentVariable("MONO_GAC_PREFIX", Path.Combine(_root, "file", "gac"));
            EngineTests.Run(1, "-verb:sync", "-source:gacAssembly=" + Library(true), "-dest:gacAssembly=" + _name);
        }
    }
}
