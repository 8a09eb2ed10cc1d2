/*
 * Drives the urlScanConfig and fcgiExtConfig providers through the command-line engine, reading
 * their ini files from system32\inetsrv under a WINDIR redirected to a per-test temporary folder.
 * Ini writes a file there line by line, and the tests dump what the providers make of it. In the
 * last test, the settings are synced into an applicationHost.config built beside the ini files and
 * the XML is read back. Dispose restores WINDIR and removes the folder.
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// urlScanConfig and fcgiExtConfig through dorvodex, read from their ini files under
    /// %WINDIR%\system32\inetsrv (the profile calls of the kernel32 stand-in).
    /// </summary>
    [Collection("Registry")]
    public class IniJobTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));
        private readonly string _windir = Environment.GetEnvironmentVariable("WINDIR");

        public IniJobTests()
        {
            // The urlscan subfolder is created up front because Ini writes files without creating
            // folders, and urlscan.ini lives in that subfolder.
            Directory.CreateDirectory(Path.Combine(_root, "system32", "inetsrv", "urlscan"));
            Environment.SetEnvironmentVariable("WINDIR", _root);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WINDIR", _windir);
            Directory.Delete(_root, true);
        }

        private void Ini(string name, params string[] lines)
        {
            // A name such as urlscan/urlscan.ini keeps its subfolder, and WriteAllLines replaces
            // any earlier content.
            File.WriteAllLines(Path.Combine(_root, "system32", "inetsrv", name), lines);
        }

        [Fact]
        public void UrlScanIniDumpShowsVerbsExtensionsAndLimits()
        {
            // UseAllowVerbs=1 turns verbs into an allow list with GET. The ; line and the ;
            // comment after 300 are ignored. .exe is denied while unlisted extensions stay
            // allowed, and Max-Content-Type=100 becomes a size limit on the Content-Type header.
            // The unset limits show 30000000 and 2048.
            Ini("urlscan/urlscan.ini", "[options]", "UseAllowVerbs=1", "[AllowVerbs]", "GET", "[DenyExtensions]", "; none but", ".exe",
                "[RequestLimits]", "MaxUrl=300 ; characters", "Max-Content-Type=100");
            string dump = EngineTests.Run(0, "-verb:dump", "-source:urlScanConfig=ini");
            // Carriage returns are removed so the expected line breaks match under either newline
            // convention.
            Assert.Contains("fileExtensions  allowUnlisted=\"true\" applyToWebDAV=\"true\"\nadd .exe allowed=\"false\"", dump.Replace("\r", ""));
            Assert.Contains("requestLimits  maxAllowedContentLength=\"30000000\" maxUrl=\"300\" maxQueryString=\"2048\"", dump);
            Assert.Contains("add Content-Type sizeLimit=\"100\"", dump);
            Assert.Contains("verbs  allowUnlisted=\"false\" applyToWebDAV=\"true\"\nadd GET allowed=\"true\"", dump.Replace("\r", ""));

            // Missing sections and keys take the defaults: the (empty) allow list of verbs, a URL of 260.
            Ini("urlscan/urlscan.ini", "[DenyVerbs]", "PUT");
            dump = EngineTests.Run(0, "-verb:dump", "-source:urlScanConfig=ini");
            Assert.Contains("maxUrl=\"260\"", dump);
            Assert.Contains("verbs  allowUnlisted=\"false\" applyToWebDAV=\"true\"\nalwaysAllowedUrls", dump.Replace("\r", ""));

            // A source other than ini, here web.config, makes the dump fail.
            EngineTests.Run(1, "-verb:dump", "-source:urlScanConfig=web.config");
        }

        [Fact]
        public void FcgiExtIniDumpListsEachApplicationOnceWithItsSettings()
        {
            // Both php and php5:1 point at the section PHP. Its ExePath becomes the application's
            // path, FlushNamedPipe=1 becomes true, and EnvironmentVars splits on commas into
            // NAME:VALUE pairs.
            Ini("fcgiext.ini", "[Types]", "php=PHP", "php5:1=PHP", "[PHP]", "ExePath=/usr/bin/php-cgi", "MaxInstances=4",
                "FlushNamedPipe=1", "EnvironmentVars=PHPRC:/etc,PHP_FCGI_MAX_REQUESTS:100");
            string dump = EngineTests.Run(0, "-verb:dump", "-source:fcgiExtConfig=ini").Replace("\r", "");
            Assert.Contains("fastCgi \napplication /usr/bin/php-cgi maxInstances=\"4\" flushNamedPipe=\"true\"\nenvironmentVariables \n" +
                "environmentVariable PHPRC value=\"/etc\"\nenvironmentVariable PHP_FCGI_MAX_REQUESTS value=\"100\"\n", dump);
            // Two extension types that share one section still give a single application line.
            Assert.Single(dump.Split('\n'), l => l.StartsWith("application"));
        }

        [Fact]
        public void IniSettingsSyncIntoTheWebServerConfiguration()
        {
            string config = Path.Combine(_root, "system32", "inetsrv", "config");
            // The two schemas are copied from the test output folder into inetsrv/config/schema,
            // beside an applicationHost.config that starts empty.
            Directory.CreateDirectory(Path.Combine(config, "schema"));
            foreach (string schema in new[] { "RequestFiltering_schema.xml", "FastCgi_schema.xml" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, schema), Path.Combine(config, "schema", schema));
            }
            File.WriteAllText(Path.Combine(config, "applicationHost.config"), "<configuration />");
            Ini("urlscan/urlscan.ini", "[options]", "UseAllowExtensions=1", "[AllowExtensions]", ".htm", "[RequestLimits]", "MaxQueryString=100");
            Ini("fcgiext.ini", "[Types]", "php=PHP", "[PHP]", "ExePath=/usr/bin/php-cgi", "EnvironmentVars=PHPRC:/etc");

            EngineTests.Run(0, "-verb:sync", "-source:urlScanConfig=ini", "-dest:urlScanConfig=apphost");
            EngineTests.Run(0, "-verb:sync", "-source:fcgiExtConfig=ini", "-dest:fcgiExtConfig=apphost");
            string written = File.ReadAllText(Path.Combine(config, "applicationHost.config"));
            Assert.Contains("<fileExtensions allowUnlisted=\"false\" applyToWebDAV=\"true\">", written);
            Assert.Contains("<add fileExtension=\".htm\" allowed=\"true\" />", written);
            Assert.Contains("maxQueryString=\"100\"", written);
            Assert.Contains("<application fullPath=\"/usr/bin/php-cgi\">", written);
            Assert.Contains("<environmentVariable name=\"PHPRC\" value=\"/etc\" />", written);

            // Syncing the same fcgiext.ini again reports no object added, deleted or updated.
            Assert.Contains("objectsAdded=\"0\" objectsDeleted=\"0\" objectsUpdated=\"0\"", EngineTests.Run(0, "-verb:sync", "-source:fcgiExtConfig=ini", "-dest:fcgiExtConfig=apphost"));

            // The rule UrlScanSkipIncompat keeps the configuration's hiddenSegments and its own applyToWebDAV.
            string file = Path.Combine(config, "applicationHost.config");
            // The Replace depends on the exact form in which the first sync wrote the verbs
            // element. It adds a hiddenSegments entry and sets applyToWebDAV to false before the
            // next sync.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<verbs allowUnlisted=\"false\" applyToWebDAV=\"true\" />",
                "<hiddenSegments><add segment=\"bin\" /></hiddenSegments><verbs allowUnlisted=\"false\" applyToWebDAV=\"false\" />"));
            EngineTests.Run(0, "-verb:sync", "-source:urlScanConfig=ini", "-dest:urlScanConfig=apphost");
            written = File.ReadAllText(file);
            Assert.Contains("<add segment=\"bin\" />", written);
            Assert.Contains("applyToWebDAV=\"false\"", written);
            Assert.Contains("application /usr/bin/php-cgi", EngineTests.Run(0, "-verb:dump", "-source:fcgiExtConfig=apphost"));
        }
    }
}
