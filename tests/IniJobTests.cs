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
            File.WriteAllLines(Path.Combine(_root, "system32", "inetsrv", name), lines);
        }

        [Fact]
        public void UrlScanIniDumpShowsVerbsExtensionsAndLimits()
        {
            Ini("urlscan/urlscan.ini", "[options]", "UseAllowVerbs=1", "[AllowVerbs]", "GET", "[DenyExtensions]", "; none but", ".exe",
                "[RequestLimits]", "MaxUrl=300 ; characters", "Max-Content-Type=100");
            string dump = EngineTests.Run(0, "-verb:dump", "-source:urlScanConfig=ini");
            Assert.Contains("fileExtensions  allowUnlisted=\"true\" applyToWebDAV=\"true\"\nadd .exe allowed=\"false\"", dump.Replace("\r", ""));
            Assert.Contains("requestLimits  maxAllowedContentLength=\"30000000\" maxUrl=\"300\" maxQueryString=\"2048\"", dump);
            Assert.Contains("add Content-Type sizeLimit=\"100\"", dump);
            Assert.Contains("verbs  allowUnlisted=\"false\" applyToWebDAV=\"true\"\nadd GET allowed=\"true\"", dump.Replace("\r", ""));

            // Missing sections and keys take the defaults: the (empty) allow list of verbs, a URL of 260.
            Ini("urlscan/urlscan.ini", "[DenyVerbs]", "PUT");
            dump = EngineTests.Run(0, "-verb:dump", "-source:urlScanConfig=ini");
            Assert.Contains("maxUrl=\"260\"", dump);
            Assert.Contains("verbs  allowUnlisted=\"false\" applyToWebDAV=\"true\"\nalwaysAllowedUrls", dump.Replace("\r", ""));

            EngineTests.Run(1, "-verb:dump", "-source:urlScanConfig=web.config");
        }

        [Fact]
        public void FcgiExtIniDumpListsEachApplicationOnceWithItsSettings()
        {
            Ini("fcgiext.ini", "[Types]", "php=PHP", "php5:1=PHP", "[PHP]", "ExePath=/usr/bin/php-cgi", "MaxInstances=4",
                "FlushNamedPipe=1", "EnvironmentVars=PHPRC:/etc,PHP_FCGI_MAX_REQUESTS:100");
            string dump = EngineTests.Run(0, "-verb:dump", "-source:fcgiExtConfig=ini").Replace("\r", "");
            Assert.Contains("fastCgi \napplication /usr/bin/php-cgi maxInstances=\"4\" flushNamedPipe=\"true\"\nenvironmentVariables \n" +
                "environmentVariable PHPRC value=\"/etc\"\nenvironmentVariable PHP_FCGI_MAX_REQUESTS value=\"100\"\n", dump);
            Assert.Single(dump.Split('\n'), l => l.StartsWith("application"));
        }
    }
}
