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
            Assert.Equal(30, new Recycling.RecycleTimeoutSetting().Validate("30"));
            Assert.Equal(true, new Settings3.UseLatestOption("useLatest", "iisApp").Validate("True"));
            Assert.Equal(Shapes.Shape.Oval, new RecycleMode.RecycleModeProvider().Validate("oval"));
            Assert.Null(new Recycling.RecycleTimeoutSetting().Validate(null));
        }

        [Fact]
        public void ValueThatDoesNotConvertIsRejected()
        {
            Assert.Throws<FormatException>(() => new Recycling.RecycleTimeoutSetting().Validate("soon"));
            Assert.Throws<ArgumentException>(() => new RecycleMode.RecycleModeProvider().Validate("Triangle"));
        }

        [Fact]
        public void CountSettingsTakeOnlyNonNegativeIntegers()
        {
            var waitAttempts = new WaitSettings.WaitAttemptsSetting("runCommand");
            Assert.Equal(5, waitAttempts.Validate("5"));
            Assert.Throws<DeploymentException>(() => waitAttempts.Validate("-1"));
            Assert.Throws<DeploymentException>(() => waitAttempts.Validate("many"));
        }

        [Fact]
        public void PathsCompareWithoutCaseAndTextsWithCase()
        {
            Assert.Equal(0, new vv.PathValue(@"C:\Site\a.txt").CompareTo(new vv.PathValue(@"c:\site\A.TXT")));
            Assert.NotEqual(0, new StringBlobs.StringBlob("a").CompareTo(new StringBlobs.StringBlob("A")));
        }
    }

    public class RegistryValueTests
    {
        [Fact]
        public void AbsentKeyOrValueKeepsTheDefault()
        {
            var timeout = new DeploymentRegistryValuesHelper.RegValueUInt("DBCommandTimeout", 30);
            timeout.Load(null);
            Assert.Equal(30u, timeout.Value);

            string path = @"Software\DorvoDexTests\" + Guid.NewGuid().ToString("N");
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(path))
            {
                var telemetry = new DeploymentRegistryValuesHelper.RegValueInt("EnableTelemetry", 1);
                telemetry.Load(key);
                Assert.Equal(1, telemetry.Value);

                key.SetValue("EnableTelemetry", 0, RegistryValueKind.DWord);
                telemetry.Load(key);
                Assert.Equal(0, telemetry.Value);

                key.DeleteValue("EnableTelemetry");
                telemetry.Load(key);
                Assert.Equal(1, telemetry.Value);
            }
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(path);
        }

        [Fact]
        public void RegistryDataIsReadByType()
        {
            string path = @"Software\DorvoDexTests\" + Guid.NewGuid().ToString("N");
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(path))
            {
                key.SetValue("SerializeFRNs", 0, RegistryValueKind.DWord);
                key.SetValue("MaxDeflatedObjectSizeInBytes", -1, RegistryValueKind.DWord);
                key.SetValue("Version", "3.6.0.0");

                var frns = new DeploymentRegistryValuesHelper.RegValueBool("SerializeFRNs", true);
                var size = new DeploymentRegistryValuesHelper.RegValueUInt("MaxDeflatedObjectSizeInBytes", 1024 * 1024u);
                var version = new DeploymentRegistryValuesHelper.RegValueVersion("Version", null);
                frns.Load(key);
                size.Load(key);
                version.Load(key);

                Assert.False(frns.Value);
                Assert.Equal(uint.MaxValue, size.Value);
                Assert.Equal(new Version(3, 6, 0, 0), version.Value);
            }
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(path);
        }
    }
}
