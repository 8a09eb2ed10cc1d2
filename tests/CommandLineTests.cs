/*
 * Checks how CommandLine.Parse splits -verb, -source and -dest into a verb, a provider, a path and
 * settings. It also checks that Program.Main returns 1 for malformed command lines instead of
 * throwing.
 */
using DorvoDex;
using Xunit;

namespace Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void ProviderArgumentsReachProviderPathAndSettings()
        {
            // The single quotes keep the comma inside 'C:\a,b' as part of the path. The unquoted
            // ",computerName=x" that follows becomes a setting.
            var commandLine = CommandLine.Parse(new[] { "-verb:sync", "-source:dirPath='C:\\a,b',computerName=x", "-dest:auto" });

            Assert.Equal("sync", commandLine.Verb);
            Assert.Equal("dirPath", commandLine.Source.Provider);
            Assert.Equal("C:\\a,b", commandLine.Source.Path);
            Assert.Equal("x", commandLine.Source.Settings["computerName"]);
            Assert.Equal("auto", commandLine.Dest.Provider);
        }

        [Theory]
        [InlineData("-source:dirPath=a")]
        [InlineData("-verb:copy", "-source:dirPath=a")]
        [InlineData("-verb:sync")]
        [InlineData("-verb:sync", "-source:dirPath=a,x=1,X=2")]
        public void BadCommandLinesExitNonZero(params string[] args)
        {
            // Cases in order: no verb; the unknown verb copy; sync without a source; and a source
            // with settings x and X that differ only in case and no -dest.
            Assert.Equal(1, Program.Main(args));
        }
    }
}
