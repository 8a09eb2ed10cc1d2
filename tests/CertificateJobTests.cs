/*
 * Checks that certificates move between machine certificate stores, and through a package, with
 * their private keys. The constructor writes the embedded PKCS #12 bytes into a MY store folder
 * under a per-test temp root and points WINDIR at that root. Each test then drives the tool
 * through EngineTests.Run and reads the result back with a dump. Dispose restores WINDIR and
 * deletes the tree. Because WINDIR is process-wide, the class joins the "Registry" xUnit
 * collection, so it never runs at the same time as the other classes in that collection.
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// cert through dorvodex, over the stand-in machine certificate stores
    /// (%WINDIR%\system32\SystemCertificates\&lt;STORE&gt;).
    /// </summary>
    [Collection("Registry")]
    public class CertificateJobTests : IDisposable
    {
        /// <summary>
        /// Used both as the .pfx file name in the MY folder and as the name after the store in
        /// every cert= path. The tests only work while the two agree.
        /// </summary>
        private const string Thumbprint = "3A2D871714B872CC51920E6B0B3FB95B2C620384";

        /// <summary>
        /// A self-signed certificate (CN=dorvodex-test) with its private key, PKCS #12 with an
        /// empty password.
        /// </summary>
        internal const string Pfx =
            "MIIGCQIBAzCCBc8GCSqGSIb3DQEHAaCCBcAEggW8MIIFuDCCArcGCSqGSIb3DQEHBqCCAqgwggKkAgEAMIICnQYJKoZIhvcNAQcB" +
            "MBwGCiqGSIb3DQEMAQMwDgQIRx4ytmkDgmcCAggAgIICcDiFvkP/qQTOVA7GkmnQOoAa4UuM36hmuushsJnXF/DhSVTr66VXN35a" +
            "leGgSHjWNNUcHM3/BHAbksMfI5hHQwMr3H5ySTzFAMIvGnTKMpB6i1LbB4+pYGVpt1R86/ijpmGSqBuibzMLuTvQuTwckUh7aT67" +
            "K6OgeYXaQoqDFr7zGEbXGdNboVRTS06yWCgmR0mfKwb52NunHjl3Tw3WtubrkSOS4Q/g17zOAcv6H/vQitL7+2Uc9ziI60PU03DK" +
            "9hERwtuTOrSzUiZlOAVcAAbJzKa1md/ZCWMDGXYqhAprgDoSueCgB7/pBvVn94L/1Yj1qBTgkq0ViqFOUbzuiK/dxKY5UQcCR19I" +
            "+90YS7OOZpL6pLu36054ojCpiFK5nUB9PIUjbSns0bSGxY3KRZrihx3xnjep43FzmHU/pryjHw6vK7Dx74ar+iyu1n4UnOBJxsAT" +
            "6TJlyL6SIvWe/f+gJJjgpDXvADQmkEd2S9rmUIBogpcNaEffUEImBrOXaOdKFcHL1wV4mGeU1r/SlafR19RsOozD2DXF2cavB/eP" +
            "kZzIG9msiQDSJ4zKZ5ApRrwHedmj1y2/2c5QMbqTwbq6gkPU/9Nra0Ne5kWnHyAjIa63hpzljJEFCZ9L+TngIB09CYeQxMC2xdn4" +
            "XrbZbkHuQrD0jNW8zTfp0OINwkGRBpBkCSEyCR1uA0mCIntQpPwMNStrrIMuqElAYdFvLMZMX40pNmgP3xBJ/NSliEP9Szq6vbnx" +
            "7WjlyFeaOiyjurmQf9IJKtTC5xK29w+OpRPgCT366UJ75x9JUEYLkD+GoLhqcXb/19VPKrEVLBrRKDCCAvkGCSqGSIb3DQEHAaCC" +
            "AuoEggLmMIIC4jCCAt4GCyqGSIb3DQEMCgECoIICpjCCAqIwHAYKKoZIhvcNAQwBAzAOBAgm3HLCoKKt3QICCAAEggKA+C49Q2Hm" +
            "os7ZrnGyc1DIZIePBkPq/eOSI7sk7DsD/IRVznju8Bs6yfNyLLLpAEGntxGx40yUw1PZAF57xYNuvM6c8oKthhhzZq0pJ+l/QO+h" +
            "SUVOpEwlxgB4qoz3YW8eVv9LRNyhBUorcpcjoRONfz2GnU4urzBM4G9SV2jc/q2BzPgHdlpgn+B8zb9TwoLuhfJ6DNuEIy5/vZJi" +
            "+jtRujMUgTWIn9jH3W7slEjxYIGJHu9ZA2z/HXA3WiKaQ26xyRxpvr6fciWwKYcn3VLgkrvPGdv4dzLuQTjr3gWJPWkw1jpx9jXL" +
            "Aeco+p34L/kKtZf8eBNHTahQnik0bB0t14jBfGYvwj90Yi+/PI+Vf/SfnQJkaUx6I3Ez6hewowypW0j7U822gnHWNTR0FhbhFBPJ" +
            "lnQoVtSrPp9+Srv5M2NBArGEbbxdVS0Wc+IsBnKhQLaI27Bc1NIqRYUUhKHZHB+7U/6vJeJ6HwsRB5Ic6x31xrQNZKbY7eNox5DY" +
            "emEy+j4KAqnH1uCYTjS5yCEbhtum13rLcYNAQHZAhxUAzmaHO2Wci4lX+oRMR4kXYeJ+GNyBlP79HFWIrkHjauhzt5ahOjlnAhbQ" +
            "htSHRiJrsqTB+FB+F7jYQgbQl6Ypmfnj9HxnNlVWW9PCtVbJDoEK4RuJYWX4qtfpdK+Xw48l6qo3aNavC4HGD5HkQvHe9jMDKUWG" +
            "V9xnz42xmJ+BWXjKElH13MhkgUP4kvP3jtKQZUZDkfD55qyerLBUG3UyWI/1VwGk5klgGVTObzOqFjum5SZRrHHaSMJa3Nx8/IY1" +
            "EcJ4bwoTA3r07tnC9LJOTUoMbkX9+uAhIe05MYDzLuA0KzElMCMGCSqGSIb3DQEJFTEWBBQ6LYcXFLhyzFGSDmsLP7lbLGIDhDAx" +
            "MCEwCQYFKw4DAhoFAAQUYlU2toKFaG/ZN+vBbAnoxTcqvJwECBJOfjw4HxAhAgIIAA==";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own root: "dorvodex-"
        /// followed by 32 hex digits from the "N" format.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor overwrites WINDIR, so Dispose can put back the machine's
        /// value. If WINDIR was unset, this is null, and restoring null removes the variable again.
        /// </summary>
        private readonly string _windir = Environment.GetEnvironmentVariable("WINDIR");

        public CertificateJobTests()
        {
            // Gives the layout <root>\system32\SystemCertificates\MY, so once WINDIR is <root> the
            // MY store resolves to this folder.
            string my = Path.Combine(_root, "system32", "SystemCertificates", "MY");
            Directory.CreateDirectory(my);
            // The store holds the certificate as one file named by the thumbprint, containing the
            // decoded PKCS #12 bytes.
            File.WriteAllBytes(Path.Combine(my, Thumbprint + ".pfx"), Convert.FromBase64String(Pfx));
            // Comes after the folder is built. Every Run in the test then sees the temp root as
            // WINDIR.
            Environment.SetEnvironmentVariable("WINDIR", _root);
        }

        public void Dispose()
        {
            // WINDIR is restored before the recursive delete. The delete also removes any stores
            // the sync created, such as WebHosting or Other.
            Environment.SetEnvironmentVariable("WINDIR", _windir);
            Directory.Delete(_root, true);
        }

        [Fact]
        public void ACertificateSyncsToAnotherStoreWithItsPrivateKey()
        {
            EngineTests.Run(0, "-verb:sync", "-source:cert=MY\\" + Thumbprint, "-dest:cert=WebHosting\\" + Thumbprint);

            // The lower-case store name must still find the store the sync wrote as WebHosting, so
            // this also asserts that store names match regardless of case.
            string dump = EngineTests.Run(0, "-verb:dump", "-source:cert=webhosting\\" + Thumbprint);
            // hasPrivateKey="True" shows the key came across with the certificate, not just the
            // public part.
            Assert.Contains("subject=\"CN=dorvodex-test\" hasPrivateKey=\"True\"", dump);
            // Replacing every '3' yields a thumbprint (4A2D8717…) with no file in MY, so dumping
            // it has to exit with 1.
            EngineTests.Run(1, "-verb:dump", "-source:cert=MY\\" + Thumbprint.Replace('3', '4'));
        }

        [Fact]
        public void ACertificateGoesThroughAPackageWithItsPrivateKey()
        {
            string package = Path.Combine(_root, "c.zip");
            // The package step and the unpack step are separate runs, so the private key has to
            // survive being written into the zip and read back out of it.
            EngineTests.Run(0, "-verb:sync", "-source:cert=MY\\" + Thumbprint, "-dest:package=" + package);
            EngineTests.Run(0, "-verb:sync", "-source:package=" + package, "-dest:cert=Other\\" + Thumbprint);

            Assert.Contains("hasPrivateKey=\"True\"", EngineTests.Run(0, "-verb:dump", "-source:cert=Other\\" + Thumbprint));
        }

        [Fact]
        public void ACertificateWhoseKeyMonoCannotReexportSyncsWithItsPrivateKey()
        {
            const string shortDq = "7EAD580480B5D05BC776168AA94DCC5AC9EDD723";
            // A second certificate comes from a PFX file copied next to the test assembly. It is
            // stored in MY under the name shortDq, like the first.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ShortKeyParameter.pfx"), Path.Combine(_root, "system32", "SystemCertificates", "MY", shortDq + ".pfx"));
            EngineTests.Run(0, "-verb:sync", "-source:cert=MY\\" + shortDq, "-dest:cert=WebHosting\\" + shortDq);

            // Only the private-key flag is checked here; the subject of this certificate is not
            // asserted.
            Assert.Contains("hasPrivateKey=\"True\"", EngineTests.Run(0, "-verb:dump", "-source:cert=WebHosting\\" + shortDq));
        }
    }
}
