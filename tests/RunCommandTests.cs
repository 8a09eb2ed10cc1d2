using System;
using System.IO;
using DorvoDex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// runCommand through dorvodex: the command runs once as the auto destination adds it, under
    /// the command interpreter stand-in (stubs/cmd) unless dontUseCommandExe is set.
    /// </summary>
    public class RunCommandTests
    {
        [Fact]
        public void TheCommandsOutputComesBack()
        {
            string output = EngineTests.Run(0, "-verb:sync", "-source:runCommand=echo hello", "-dest:auto");
            Assert.Contains("hello", output);
            Assert.Contains("ProcessExitedWithCode", output);

            // A character that the output's reads (4096 bytes each) split in two comes back whole.
            Assert.Contains("\u00e9", EngineTests.Run(0, "-verb:sync", "-source:runCommand=printf %4095s\u00e9 x", "-dest:auto"));
        }

        [Fact]
        public void AnExitCodeOutsideSuccessReturnCodesFailsTheSync()
        {
            EngineTests.Run(0, "-verb:sync", "-source:runCommand=exit 3,successReturnCodes=0;3", "-dest:auto");
            string output = EngineTests.Run(1, "-verb:sync", "-source:runCommand=exit 3,successReturnCodes=0", "-dest:auto");
            Assert.Contains("ProcessExitedWithCode", output);
        }

        [Fact]
        public void ACommandStillRunningAfterTheWaitsIsWarnedAboutAndStopped()
        {
            DateTime start = DateTime.UtcNow;
            string output = EngineTests.Run(1, "-verb:sync", "-source:runCommand=sleep 30,waitAttempts=1,waitInterval=500", "-dest:auto");
            Assert.Contains("ProcessIsStillRunning", output);
            Assert.Contains("ProcessWasTerminated", output);
            Assert.True(DateTime.UtcNow - start < TimeSpan.FromSeconds(20));
        }

        [Fact]
        public void DontUseCommandExeRunsTheCommandLineItself()
        {
            Assert.Contains("hi there", EngineTests.Run(0, "-verb:sync", "-source:runCommand=/bin/echo hi there,dontUseCommandExe=true", "-dest:auto"));
            // Without the interpreter, shell words are plain arguments.
            Assert.Contains("a;b", EngineTests.Run(0, "-verb:sync", "-source:runCommand=/bin/echo a;b,dontUseCommandExe=true", "-dest:auto"));
        }
    }
}
