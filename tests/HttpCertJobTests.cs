/*
 * Drives the httpCert provider through the command-line engine over an SSL binding list kept as a
 * tab-separated text file under %WINDIR%\system32, with WINDIR redirected to a per-test temporary
 * folder. The constructor seeds two bindings, and each test syncs one endpoint to another and
 * reads the result back with a dump. Dispose restores WINDIR and removes the folder.
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// httpCert through dorvodex, over the stand-in of HTTP.sys's SSL bindings
    /// (%WINDIR%\system32\SslBindingInfo.txt).
    /// </summary>
    [Collection("Registry")]
    public class HttpCertJobTests : IDisposable
    {
        private const string Hash = "3A2D871714B872CC51920E6B0B3FB95B2C620384";

        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));
        private readonly string _windir = Environment.GetEnvironmentVariable("WINDIR");
        private readonly string _bindings;

        public HttpCertJobTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "system32"));
            _bindings = Path.Combine(_root, "system32", "SslBindingInfo.txt");
            // Each line holds the endpoint, the hash, the app id as hex and the store name, then
            // further fields. The second binding, with hash AABB, is the existing destination used
            // by AnExistingBindingIsLeftAsItIs.
            File.WriteAllText(_bindings,
                "0.0.0.0:443\t" + Hash + "\t00112233445566778899aabbccddeeff\tMY\t0\t0\t0\t\t\t0\n" +
                "10.0.0.1:443\tAABB\t00112233445566778899aabbccddeeff\tMY\t0\t0\t0\t\t\t0\n");
            Environment.SetEnvironmentVariable("WINDIR", _root);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WINDIR", _windir);
            Directory.Delete(_root, true);
        }

        [Fact]
        public void ABindingIsAddedWithTheSameCertificate()
        {
            EngineTests.Run(0, "-verb:sync", "-source:httpCert=0.0.0.0:443", "-dest:httpCert=127.0.0.1:8443");

            string dump = EngineTests.Run(0, "-verb:dump", "-source:httpCert=127.0.0.1:8443");
            Assert.Contains("certificateHash=\"" + Hash + "\" certificateStoreName=\"MY\"", dump);
            // The app id comes out with the bytes of its first three groups reversed: 00112233
            // becomes 33221100 and 4455 becomes 5544.
            Assert.Contains("appId=\"{33221100-5544-7766-8899-aabbccddeeff}\"", dump);
            // Only the named destination endpoint was added, so a dump of an unknown endpoint such
            // as port 9 fails.
            EngineTests.Run(1, "-verb:dump", "-source:httpCert=127.0.0.1:9");
        }

        [Fact]
        public void TheCertificateLinkCarriesTheBindingsCertificate()
        {
            string my = Path.Combine(_root, "system32", "SystemCertificates", "MY");
            Directory.CreateDirectory(my);
            File.WriteAllBytes(Path.Combine(my, Hash + ".pfx"), Convert.FromBase64String(CertificateJobTests.Pfx));
            string linked = Path.Combine(_root, "linked.zip");
            string plain = Path.Combine(_root, "plain.zip");

            // The same sync is run with and without -enableLink:CertificateExtension, to show that
            // only the linked package holds a cert entry for MY\<hash>.
            EngineTests.Run(0, "-verb:sync", "-source:httpCert=0.0.0.0:443", "-dest:package=" + linked, "-enableLink:CertificateExtension");
            EngineTests.Run(0, "-verb:sync", "-source:httpCert=0.0.0.0:443", "-dest:package=" + plain);

            Assert.Contains("cert MY\\" + Hash, EngineTests.Run(0, "-verb:dump", "-source:package=" + linked));
            Assert.DoesNotContain("cert MY", EngineTests.Run(0, "-verb:dump", "-source:package=" + plain));
        }

        [Fact]
        public void ABindingIsAddedWithTheSameCtlStore()
        {
            // The eighth and ninth fields carry ctl and CA; the dump of the copy shows CA as
            // sslCtlStoreName.
            File.AppendAllText(_bindings, "10.0.0.2:443\tAABB\t00112233445566778899aabbccddeeff\tMY\t0\t0\t0\tctl\tCA\t0\n");
            EngineTests.Run(0, "-verb:sync", "-source:httpCert=10.0.0.2:443", "-dest:httpCert=10.0.0.3:443");

            Assert.Contains("sslCtlStoreName=\"CA\"", EngineTests.Run(0, "-verb:dump", "-source:httpCert=10.0.0.3:443"));
        }

        [Fact]
        public void AnExistingBindingIsLeftAsItIs()
        {
            // The destination already has a binding, so the sync keeps its hash AABB instead of
            // copying the source's hash.
            EngineTests.Run(0, "-verb:sync", "-source:httpCert=0.0.0.0:443", "-dest:httpCert=10.0.0.1:443");

            Assert.Contains("certificateHash=\"AABB\"", EngineTests.Run(0, "-verb:dump", "-source:httpCert=10.0.0.1:443"));
        }
    }
}
