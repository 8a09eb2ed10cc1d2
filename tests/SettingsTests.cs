/*
 * Checks how setting classes turn text into typed values and which exception types they throw when
 * the text does not fit. The first class calls Validate directly and compares the returned
 * objects; the second deletes the DorvoDex registry key, writes values into it and deletes it
 * again, so each RegistrySettings instance reads a known registry state.
 */
using System;
using Microsoft.Win32;
using Microsoft.Web.Deployment;
using Xunit;

namespace Tests
{
    public class SettingValueTests
    {
        [Fact]
        public void ValueIsConvertedToTheSettingType()
        {
            // "30" comes back as the int 30, and a null value gives null rather than an error.
            Assert.Equal(30, new Recycling.RecycleTimeoutSetting().Validate("30"));
            Assert.Equal(true, new Settings3.UseLatestOption("useLatest", "iisApp").Validate("True"));
            // The enum name matches without regard to case, so "oval" yields Shape.Oval.
            Assert.Equal(Shapes.Shape.Oval, new RecycleMode.RecycleModeProvider().Validate("oval"));
            Assert.Null(new Recycling.RecycleTimeoutSetting().Validate(null));
        }

        [Fact]
        public void ValueThatDoesNotConvertIsRejected()
        {
            // A number setting lets the parse's FormatException through, while the enum setting
            // below throws ArgumentException for a name the enum lacks.
            Assert.Throws<FormatException>(() => new Recycling.RecycleTimeoutSetting().Validate("soon"));
            Assert.Throws<ArgumentException>(() => new RecycleMode.RecycleModeProvider().Validate("Triangle"));
        }

        [Fact]
        public void CountSettingsTakeOnlyNonNegativeIntegers()
        {
            var waitAttempts = new WaitSettings.WaitAttemptsSetting("runCommand");
            Assert.Equal(5, waitAttempts.Validate("5"));
            // A negative number and text that isn't a number both come back as
            // DeploymentException.
            Assert.Throws<DeploymentException>(() => waitAttempts.Validate("-1"));
            Assert.Throws<DeploymentException>(() => waitAttempts.Validate("many"));
        }

        [Fact]
        public void PathsCompareWithoutCaseAndTextsWithCase()
        {
            // Path values compare without regard to case, so C:\Site\a.txt and c:\site\A.TXT give
            // 0, while string blobs "a" and "A" differ.
            Assert.Equal(0, new vv.PathValue(@"C:\Site\a.txt").CompareTo(new vv.PathValue(@"c:\site\A.TXT")));
            Assert.NotEqual(0, new StringBlobs.StringBlob("a").CompareTo(new StringBlobs.StringBlob("A")));
        }
    }

    [Collection("Registry")]
    public class RegistrySettingsTests
    {
        private const string KeyPath = @"Software\Microsoft\IIS Extensions\DorvoDex\3";

        [Fact]
        public void ValuesAreReadByTypeAndAbsentOnesKeepTheirDefaults()
        {
            // Starting with the key absent shows every property at its default; false means no
            // exception when it is missing.
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
            using (var settings = new DeploymentSettings.RegistrySettings())
            {
                Assert.Equal(@"%WINDIR%\system32\sd.exe", settings.SourceControlHandler);
                // The u suffix matters because the property is a uint, and Assert.Equal needs the
                // same type.
                Assert.Equal(30u, settings.DbCommandTimeout);
                Assert.True(settings.SerializeFrns);
                Assert.Null(settings.Version);
            }

            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                key.SetValue("SourceControlHandler", "git");
                // The value name is spelled SerializeFRNs, and DWORD 0 reads as false.
                key.SetValue("SerializeFRNs", 0, RegistryValueKind.DWord);
                // A DWORD of -1 is stored as its 32-bit pattern and read back as uint.MaxValue.
                key.SetValue("MaxDeflatedObjectSizeInBytes", -1, RegistryValueKind.DWord);
                // The string is parsed into a System.Version.
                key.SetValue("Version", "3.6.0.0");
            }

            try
            {
                using (var settings = new DeploymentSettings.RegistrySettings())
                {
                    Assert.Equal("git", settings.SourceControlHandler);
                    Assert.False(settings.SerializeFrns);
                    Assert.Equal(uint.MaxValue, settings.MaxDeflatedObjectSize);
                    Assert.Equal(new Version(3, 6, 0, 0), settings.Version);
                    // DbCommandTimeout was not written, so it keeps its default of 30 even with
                    // other values present.
                    Assert.Equal(30u, settings.DbCommandTimeout);
                }
            }
            finally
            {
                // Deleted in finally so a failed check leaves no values behind for other registry
                // tests.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
            }
        }
    }
}
