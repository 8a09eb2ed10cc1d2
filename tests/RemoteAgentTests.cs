/*
 * Runs the real command-line engine against a remote agent hosted on this machine, so each sync
 * crosses HTTP while its source and destination paths stay on the same local disk that the test
 * then inspects. AgentHost is a class fixture: it builds one private root with the program's
 * binaries, a Windows-style folder holding an applicationHost.config with two sites, and a
 * file-based registry, then starts the FastCGI server and nginx on free loopback ports and waits
 * until the agent answers. All tests in RemoteAgentTests share that one agent, while each test
 * gets its own temp folder seeded with A/a.txt and A/sub/b.txt. Changes that tests make to the
 * agent's sites or config stay in place for the rest of the class.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DorvoDex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The remote agent in its web host (mono-fastcgi-server4 behind nginx, on 127.0.0.1), set up
    /// as the README says from the program's folder, started for the tests and stopped by pid.
    /// </summary>
    public sealed class AgentHost : IDisposable
    {
        /// <summary>
        /// string.Format fills {0} with the WebServer folder, so Site A and Site B get the physical
        /// paths WebServer/A and WebServer/B; the template has no other braces for Format to read
        /// as placeholders.
        /// </summary>
        private const string AppHostConfig =
            "<configuration><configSections><sectionGroup name=\"system.applicationHost\"><section name=\"sites\" /><section name=\"applicationPools\" /></sectionGroup></configSections>"
            + "<system.applicationHost><applicationPools><add name=\"DefaultAppPool\" managedRuntimeVersion=\"v4.0\" /></applicationPools><sites>"
            + "<site name=\"Site A\" id=\"1\"><application path=\"/\" applicationPool=\"DefaultAppPool\"><virtualDirectory path=\"/\" physicalPath=\"{0}/A\" /></application></site>"
            + "<site name=\"Site B\" id=\"2\"><application path=\"/\" applicationPool=\"DefaultAppPool\"><virtualDirectory path=\"/\" physicalPath=\"{0}/B\" /></application></site>"
            + "</sites></system.applicationHost></configuration>";

        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-agent-" + Guid.NewGuid().ToString("N"));
        private readonly Process _fastCgi;
        private readonly Process _nginx;

        public AgentHost()
        {
            string program = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            Directory.CreateDirectory(Path.Combine(_root, "bin"));
            Directory.CreateDirectory(Path.Combine(_root, "temp"));
            // The agent runs from a bin folder that holds a copy of every file beside the Program
            // assembly, with the agent's web.config at the root above it.
            foreach (string file in Directory.GetFiles(program))
            {
                File.Copy(file, Path.Combine(_root, "bin", Path.GetFileName(file)));
            }
            File.Copy(Path.Combine(program, "agent", "web.config"), Path.Combine(_root, "web.config"));
            // The agent's own web server (version 10, in a machine registry of its own): Site A,
            // whose folder holds a.txt, and Site B, their folders under WebServer.
            WebServer = Path.Combine(_root, "sites");
            ConfigFile = Path.Combine(_root, "win", "system32", "inetsrv", "config", "applicationHost.config");
            string inetStp = Path.Combine(_root, "registry", "LocalMachine", "software", "microsoft", "inetstp");
            foreach (string folder in new[] { Path.Combine(WebServer, "A"), Path.Combine(WebServer, "B"), Path.Combine(Path.GetDirectoryName(ConfigFile), "schema"), inetStp })
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(Path.Combine(WebServer, "A", "a.txt"), "hello");
            File.Copy(Path.Combine(program, "AppHostAdmin_schema.xml"), Path.Combine(Path.GetDirectoryName(ConfigFile), "schema", "AppHostAdmin_schema.xml"));
            File.WriteAllText(ConfigFile, string.Format(AppHostConfig, WebServer));
            // The inetstp folder under registry/LocalMachine lies inside the folder that
            // MONO_REGISTRY_PATH points both processes at, and values.xml supplies the
            // MajorVersion value there.
            File.WriteAllText(Path.Combine(inetStp, "values.xml"), "<values><value name=\"MajorVersion\" type=\"int\">10</value></values>");
            // Both ports come from FreePort just before use; the nginx template's @PORT@ and
            // @FASTCGI_PORT@ placeholders are replaced so that nginx listens on one and reaches
            // the FastCGI server on the other.
            int port = FreePort();
            int fastCgiPort = FreePort();
            File.WriteAllText(Path.Combine(_root, "nginx.conf"), File.ReadAllText(Path.Combine(program, "agent", "nginx.conf"))
                .Replace("@PORT@", port.ToString()).Replace("@FASTCGI_PORT@", fastCgiPort.ToString()));
            Url = "http://127.0.0.1:" + port + "/DORVODEXAGENTSERVICE/";
            // The FastCGI server serves _root as the application at /, and nginx is started with
            // _root as its prefix and with the rewritten config.
            _fastCgi = Start("fastcgi-mono-server4", "/socket=tcp:127.0.0.1:" + fastCgiPort + " /applications=/:" + _root);
            _nginx = Start("nginx", "-p " + _root + " -c " + Path.Combine(_root, "nginx.conf"));
            // Polls with a HEAD request every 500 ms; a WebException is swallowed only while
            // attempt is below 120, so after about a minute of failures the exception escapes and
            // the fixture fails to construct.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (Head(null).GetResponse())
                    {
                        break;
                    }
                }
                catch (WebException) when (attempt < 120)
                {
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// The agent's address, as computerName takes it.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// The folder of the agent's sites' folders (A, B).
        /// </summary>
        public string WebServer { get; private set; }

        /// <summary>
        /// The agent's applicationHost.config.
        /// </summary>
        public string ConfigFile { get; private set; }

        /// <summary>
        /// A HEAD request to the agent, with the Version header when one is given.
        /// </summary>
        public HttpWebRequest Head(string version)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            request.Method = "HEAD";
            if (version != null)
            {
                request.Headers["Version"] = version;
            }
            return request;
        }

        /// <summary>
        /// kill -TERM asks each process to stop and each gets up to 10 seconds to exit; nginx is
        /// stopped before the FastCGI server it sends requests to, and the root folder is removed
        /// only after both have been waited for.
        /// </summary>
        public void Dispose()
        {
            foreach (Process process in new[] { _nginx, _fastCgi })
            {
                using (Process kill = Process.Start("kill", "-TERM " + process.Id))
                {
                    kill.WaitForExit();
                }
                process.WaitForExit(10000);
            }
            Directory.Delete(_root, true);
        }

        private Process Start(string program, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments) { UseShellExecute = false };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // WINDIR and MONO_REGISTRY_PATH send the agent's Windows folder and registry into the
            // private root, so it reads the applicationHost.config and registry values that the
            // constructor wrote rather than any others on the machine.
            start.EnvironmentVariables["WINDIR"] = Path.Combine(_root, "win");
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_root, "registry");
            start.EnvironmentVariables.Remove("COMSPEC");
            return Process.Start(start);
        }

        internal static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused loopback port; its number is read
            // back before the listener stops and releases the port for the caller.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// dorvodex against the remote agent: computerName= sends a sync to the agent or pulls from it.
    /// </summary>
    public class RemoteAgentTests : IClassFixture<AgentHost>, IDisposable
    {
        private readonly AgentHost _agent;
        /// <summary>
        /// A fresh folder per test instance; xUnit builds a new instance for every test, so each
        /// test starts with the same two files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));

        public RemoteAgentTests(AgentHost agent)
        {
            _agent = agent;
            Directory.CreateDirectory(Path.Combine(_root, "A", "sub"));
            File.WriteAllText(Path.Combine(_root, "A", "a.txt"), "hello");
            File.WriteAllText(Path.Combine(_root, "A", "sub", "b.txt"), "world");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private string P(string name)
        {
            return Path.Combine(_root, name);
        }

        [Fact]
        public void ASyncToTheAgentMakesItsFolderMatchAndPrintsTheLocalSummary()
        {
            // The same sync runs first locally into L and then through the agent into B; the
            // printed summaries must match, so a remote sync reports exactly as a local one does.
            string local = EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("L"));
            string remote = EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("B") + ",computerName=" + _agent.Url);
            Assert.Equal(local, remote);
            Assert.Equal("world", File.ReadAllText(Path.Combine(P("B"), "sub", "b.txt")));

            // Changing a.txt and removing sub/b.txt means the second push has one file to update
            // and one to delete; only the deletion count is asserted.
            File.WriteAllText(Path.Combine(P("A"), "a.txt"), "changed");
            File.Delete(Path.Combine(P("A"), "sub", "b.txt"));
            string second = EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("B") + ",computerName=" + _agent.Url);
            Assert.Contains("objectsDeleted=\"1\"", second);
            Assert.Equal("changed", File.ReadAllText(Path.Combine(P("B"), "a.txt")));
            Assert.False(File.Exists(Path.Combine(P("B"), "sub", "b.txt")));
        }

        [Fact]
        public void ASyncFromTheAgentPullsItsFolder()
        {
            EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A") + ",computerName=" + _agent.Url, "-dest:dirPath=" + P("C"));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(P("C"), "a.txt")));
            Assert.Equal("world", File.ReadAllText(Path.Combine(P("C"), "sub", "b.txt")));
            Assert.Contains("objectsAdded=\"0\"", EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A") + ",computerName=" + _agent.Url, "-dest:dirPath=" + P("C")));
        }

        [Fact]
        public void UseChecksumThroughTheAgentUpdatesAFileOfOtherContent()
        {
            EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("B"));
            // jello has the same length as hello and is given the source's write time, so size and
            // time match and only the content differs; the sync with -useChecksum must still
            // report one update.
            File.WriteAllText(Path.Combine(P("B"), "a.txt"), "jello");
            File.SetLastWriteTimeUtc(Path.Combine(P("B"), "a.txt"), File.GetLastWriteTimeUtc(Path.Combine(P("A"), "a.txt")));
            Assert.Contains("objectsUpdated=\"1\"", EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("B") + ",computerName=" + _agent.Url, "-useChecksum"));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(P("B"), "a.txt")));
        }

        [Fact]
        public void ADatabaseReadFromTheAgentIntoAPackageRestores()
        {
            DatabaseJobTests.Sqlite(P("a.db"), "create table t(id integer primary key, n text); insert into t(n) values('x');");
            EngineTests.Run(0, "-verb:sync", "-source:dbSqlite=Data Source=" + P("a.db") + ",computerName=" + _agent.Url, "-dest:package=" + P("d.zip"));
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("d.zip"), "-dest:dbSqlite=Data Source=" + P("e.db"));
            Assert.Equal("1|x\n", DatabaseJobTests.Sqlite(P("e.db"), "select * from t"));
        }

        [Fact]
        public void ARegistryKeyPushedAgainMeetsItsValuesAndSubkeysAndChangesNothing()
        {
            // A unique key name keeps this test's keys apart from those of other runs; the finally
            // block deletes the whole tree.
            string root = @"Software\DorvoDexAgent" + Guid.NewGuid().ToString("N");
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(root + @"\A\Sub"))
            {
                key.SetValue("v", "x");
            }
            try
            {
                string[] push = { "-verb:sync", @"-source:regKey=HKEY_CURRENT_USER\" + root + @"\A", @"-dest:regKey=HKEY_CURRENT_USER\" + root + @"\B,computerName=" + _agent.Url };
                EngineTests.Run(0, push);
                // Pushing the same key a second time must find its value and its Sub subkey
                // already in place, adding and deleting nothing.
                Assert.Contains("objectsAdded=\"0\" objectsDeleted=\"0\"", EngineTests.Run(0, push));
            }
            finally
            {
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(root, false);
            }
        }

        [Fact]
        public void AFileTheAgentLacksIsMadeWithTheSourcesContent()
        {
            EngineTests.Run(0, "-verb:sync", "-source:filePath=" + Path.Combine(P("A"), "a.txt"), "-dest:filePath=" + P("new.txt") + ",computerName=" + _agent.Url);
            Assert.Equal("hello", File.ReadAllText(P("new.txt")));
        }

        [Fact]
        public void APackagesParametersApplyOnTheAgent()
        {
            File.WriteAllText(Path.Combine(P("A"), "web.config"), "value=OLDVALUE");
            EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:package=" + P("p.zip"));
            // Adds parameters.xml to the finished package; the entry writer and the archive are
            // both disposed before the next sync, so the zip's directory is written out before the
            // engine opens the file.
            using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(File.Open(P("p.zip"), FileMode.Open), ZipArchiveMode.Update))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("parameters.xml").Open()))
            {
                // The parameter replaces the text OLDVALUE with NEWVALUE in files whose path
                // matches the regular expression web\.config$, so applying it on the agent must
                // turn value=OLDVALUE into value=NEWVALUE.
                writer.Write("<parameters><parameter name=\"p\" defaultValue=\"NEWVALUE\"><parameterEntry kind=\"TextFile\" scope=\"web\\.config$\" match=\"OLDVALUE\" /></parameter></parameters>");
            }
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("p.zip"), "-dest:dirPath=" + P("S") + ",computerName=" + _agent.Url);
            Assert.Equal("value=NEWVALUE", File.ReadAllText(Path.Combine(P("S"), "web.config")));
        }

        [Fact]
        public void ACommandRunsOnTheAgentThroughAuto()
        {
            // A runCommand source with an auto destination runs touch on the agent; because the
            // agent shares this disk, the file appears in the test's folder.
            EngineTests.Run(0, "-verb:sync", "-source:runCommand=touch " + P("ran"), "-dest:auto,computerName=" + _agent.Url);
            Assert.True(File.Exists(P("ran")));
        }

        [Fact]
        public void AnIisAppPackagePushedToTheAgentMakesTheAppWithItsFilesAndAgainChangesNothing()
        {
            // The package is first read from the agent's Site A, then pushed as the app5
            // application under Site B; the push must leave a.txt under WebServer/B/app5 and an
            // application with path /app5 in the agent's config, and repeating it must change
            // nothing.
            EngineTests.Run(0, "-verb:sync", "-source:iisApp=Site A,computerName=" + _agent.Url, "-dest:package=" + P("i.zip"));
            string[] push = { "-verb:sync", "-source:package=" + P("i.zip"), "-dest:iisApp=Site B/app5,computerName=" + _agent.Url };
            EngineTests.Run(0, push);
            Assert.Equal("hello", File.ReadAllText(Path.Combine(_agent.WebServer, "B", "app5", "a.txt")));
            Assert.Contains("path=\"/app5\"", File.ReadAllText(_agent.ConfigFile));
            Assert.Contains("objectsAdded=\"0\" objectsDeleted=\"0\" objectsUpdated=\"0\"", EngineTests.Run(0, push));
        }

        [Fact]
        public void ASiteTheAgentLacksIsAdded()
        {
            // Site C is not in the fixture's config, so pushing Site A's package under that name
            // must add a site entry named Site C.
            EngineTests.Run(0, "-verb:sync", "-source:appHostConfig=Site A,computerName=" + _agent.Url, "-dest:package=" + P("s.zip"));
            EngineTests.Run(0, "-verb:sync", "-source:package=" + P("s.zip"), "-dest:appHostConfig=Site C,computerName=" + _agent.Url);
            Assert.Contains("name=\"Site C\"", File.ReadAllText(_agent.ConfigFile));
        }

        [Fact]
        public void ASiteWithItsFolderPushedToTheAgentRestoresItsFileAndAgainChangesNothing()
        {
            // -enableLink:ContentExtension takes the site's folder content into the package along
            // with its config, so the pushed package can restore a.txt's original text after it is
            // changed on the agent.
            EngineTests.Run(0, "-verb:sync", "-source:appHostConfig=Site A,computerName=" + _agent.Url, "-dest:package=" + P("c.zip"), "-enableLink:ContentExtension");
            File.WriteAllText(Path.Combine(_agent.WebServer, "A", "a.txt"), "changed");
            string[] push = { "-verb:sync", "-source:package=" + P("c.zip"), "-dest:appHostConfig=Site A,computerName=" + _agent.Url, "-enableLink:ContentExtension" };
            EngineTests.Run(0, push);
            Assert.Equal("hello", File.ReadAllText(Path.Combine(_agent.WebServer, "A", "a.txt")));
            Assert.Contains("objectsAdded=\"0\" objectsDeleted=\"0\" objectsUpdated=\"0\"", EngineTests.Run(0, push));
        }

        [Fact]
        public void APullOfAMissingSourceFailsAndLeavesTheDestination()
        {
            EngineTests.Run(1, "-verb:sync", "-source:dirPath=" + P("none") + ",computerName=" + _agent.Url, "-dest:dirPath=" + P("A"));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(P("A"), "a.txt")));
        }

        [Fact]
        public void TheAgentAnswersItsVersionsAndWhetherItHasAProvider()
        {
            // These calls reach the agent through ServerUrl rather than the command line; of the
            // two versions, only the SDK version is compared, against the installed product
            // version.
            Deployment.Options.DeploymentOptions options = new Deployment.Options.DeploymentOptions { ServerUrl = _agent.Url };
            Version sdk, engine;
            ip.DeploymentProviderRegistry.GetProviderVersions(options, out sdk, out engine);
            Assert.Equal(Installation.InstallPaths.ProductVersion, sdk);
            Assert.True(ip.DeploymentProviderRegistry.HasProvider(options, "dirPath"));
            Assert.False(ip.DeploymentProviderRegistry.HasProvider(options, "noSuchProvider"));
        }

        [Fact]
        public void AClientBelowTheAgentsMinimumVersionIsRefusedWith406()
        {
            // GetResponse throws a WebException for the error status, and its Response carries the
            // status and headers; the DorvoDex.ExceptionMessage header holds the message as base64
            // of its UTF-8 bytes.
            HttpWebResponse response = (HttpWebResponse)Assert.Throws<WebException>(() => _agent.Head("7.0.0.0").GetResponse()).Response;
            Assert.Equal(HttpStatusCode.NotAcceptable, response.StatusCode);
            Assert.Equal("ClientMaxVersionLowerThanServer", Encoding.UTF8.GetString(Convert.FromBase64String(response.Headers["DorvoDex.ExceptionMessage"])));
        }

        [Fact]
        public void AMethodTheAgentDoesNotKnowFailsWithItsError()
        {
            // An empty POST that names a method the agent lacks must fail with status 500,
            // carrying a serialized exception in the DorvoDex.Exception header that
            // StreamHelper.ReadValue turns back into an Exception.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_agent.Url);
            request.Method = "POST";
            request.ContentLength = 0;
            request.Headers["DorvoDex.Method"] = "Nope";
            HttpWebResponse response = (HttpWebResponse)Assert.Throws<WebException>(() => request.GetResponse()).Response;
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Exception error = (Exception)Streams.StreamHelper.ReadValue(response.Headers["DorvoDex.Exception"]);
            Assert.Contains("UnknownAgentMethod", error.Message);

            // A new request whose Method is left unset defaults to GET, which the agent refuses
            // with 405.
            request = (HttpWebRequest)WebRequest.Create(_agent.Url);
            Assert.Equal(HttpStatusCode.MethodNotAllowed, ((HttpWebResponse)Assert.Throws<WebException>(() => request.GetResponse()).Response).StatusCode);
        }

        [Fact]
        public void AnAgentThatIsNotRunningIsReportedUnreachable()
        {
            // FreePort returns a port that was just released, so nothing listens there and the
            // engine must report the destination as unreachable.
            string output = EngineTests.Run(1, "-verb:sync", "-source:dirPath=" + P("A"), "-dest:dirPath=" + P("B") + ",computerName=http://127.0.0.1:" + AgentHost.FreePort() + "/DORVODEXAGENTSERVICE/");
            Assert.Contains("ERROR_DESTINATION_NOT_REACHABLE", output);
        }
    }
}
