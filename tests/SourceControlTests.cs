/*
 * Runs Program.Main in this process with the registry holding the handler program and its default
 * command, then checks the captured console text for the handler's output and the engine's
 * messages. Run writes the key, sends both Out and Error into one StringWriter, and clears the
 * cached settings before Main so the new values are read. Afterwards it restores the console,
 * deletes the key and clears the cache again.
 */
using System;
using System.IO;
using DorvoDex;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// sourceControl through dorvodex: the program named by the registry value SourceControlHandler
    /// runs in the provider's folder with SourceControlDefaultCommand (or the "command" setting)
    /// as its command line.
    /// </summary>
    [Collection("Registry")]
    public class SourceControlTests
    {
        private const string KeyPath = @"Software\Microsoft\IIS Extensions\DorvoDex\3";

        private static string Run(int expectedExitCode, string handler, string defaultCommand, params string[] args)
        {
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                key.SetValue("SourceControlHandler", handler);
                key.SetValue("SourceControlDefaultCommand", defaultCommand);
            }
            TextWriter output = Console.Out;
            TextWriter error = Console.Error;
            // One writer for both streams, so standard output and error text interleave in the
            // order written.
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            Console.SetError(captured);
            try
            {
                ForgetSettings();
                // The exit-code check is inside try, so a wrong code still restores the console
                // and removes the key.
                Assert.Equal(expectedExitCode, Program.Main(args));
            }
            finally
            {
                Console.SetOut(output);
                Console.SetError(error);
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
                // Clearing after the key is gone keeps this test's handler out of the cache for
                // later tests in the same process.
                ForgetSettings();
            }
            return captured.ToString();
        }

        /// <summary>
        /// The registry settings are read once a process; they are read again after this.
        /// </summary>
        private static void ForgetSettings()
        {
            // The field is static, so the target object passed to SetValue is null.
            typeof(a.ConnectionLimits).GetField("_settings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void TheHandlerRunsWithTheDefaultCommandOrTheCommandSetting()
        {
            // The trailing '/' is trimmed, so for example /tmp/ becomes /tmp.
            string folder = Path.GetTempPath().TrimEnd('/');
            // The output must hold both the text the handler printed and the ProcessExitedWithCode
            // message.
            string output = Run(0, "/bin/echo", "echo hello from source control", "-verb:sync", "-source:sourceControl=" + folder, "-dest:auto");
            Assert.Contains("hello from source control", output);
            Assert.Contains("ProcessExitedWithCode", output);
            // A command setting in the source string takes the place of the registry default, so
            // "other words" must appear.
            Assert.Contains("other words", Run(0, "/bin/echo", "echo hello", "-verb:sync", "-source:sourceControl=" + folder + ",command=echo other words", "-dest:auto"));
        }

        [Fact]
        public void TheCommandRunsInTheProvidersFolderAndOnlyExitCodeZeroSucceeds()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sourceControl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // sh prints its working folder and exits with 2; Main returning 1 shows a nonzero
                // exit fails the sync, and the printed folder shows where the command ran.
                string output = Run(1, "/bin/sh", "sh -c \"pwd; exit 2\"", "-verb:sync", "-source:sourceControl=" + folder, "-dest:auto");
                Assert.Contains(folder, output);
                Assert.Contains("ProcessExitedWithCode", output);
            }
            finally
            {
                // The non-recursive delete needs the folder empty, and pwd writes nothing into it.
                Directory.Delete(folder);
            }
        }

        [Fact]
        public void AHandlerThatIsNoFileIsNotConfigured()
        {
            // /tmp exists but is a directory, so as a handler it yields the not-configured message
            // and exit code 1.
            Assert.Contains("SourceControlNotConfiguredClientMessage", Run(1, "/tmp", "ls", "-verb:sync", "-source:sourceControl=/tmp", "-dest:auto"));
        }
    }
}
