/*
 * Tests round trips through an int-to-long map's stream form, objects read back from text or
 * compressed files under a size limit and a type allow list, and the install paths and version
 * when the registry holds no values. Each test builds its own input in memory or in a temp file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class OffsetMapTests
    {
        [Fact]
        public void MapComesBackFromItsStreamFormInKeyOrder()
        {
            var map = new OffsetTables.IntLongMap();
            map.Add(7, 70000000000L);
            map.Add(2, 20);
            // Adding key 7 a second time replaces 70000000000 with 71, so the saved stream holds
            // two entries, not three.
            map.Add(7, 71);
            var stream = new MemoryStream();
            map.Save(stream);
            // Two entries of 12 bytes and the 4-byte end marker.
            Assert.Equal(28, stream.Length);

            var loaded = new OffsetTables.IntLongMap();
            // This leftover entry shows that Load replaces the map's contents instead of merging
            // into them: key 99 is gone afterwards.
            loaded.Add(99, 1);
            stream.Position = 0;
            loaded.Load(stream);

            // Entries come back as 2 then 7 even though 7 was added first, so enumeration follows
            // key order.
            Assert.Equal(new[] { new KeyValuePair<int, long>(2, 20), new KeyValuePair<int, long>(7, 71) }, loaded.Entries.ToArray());
        }

        [Fact]
        public void StreamWithoutEndMarkerIsRejected()
        {
            var map = new OffsetTables.IntLongMap();
            map.Add(1, 10);
            var stream = new MemoryStream();
            map.Save(stream);
            // Keeping only the first 12 bytes leaves the one entry whole but drops the end marker,
            // so Load runs out of data.
            var cut = new MemoryStream(stream.ToArray(), 0, 12);

            Assert.Throws<EndOfStreamException>(() => new OffsetTables.IntLongMap().Load(cut));
        }
    }

    public class ExchangedObjectTests
    {
        [Fact]
        public void ObjectRecordedUnderTheDeploymentAssemblyNameIsReadBack()
        {
            var results = new SyncReporting.SyncResults();
            results.IncrementErrors();
            string text = Streams.StreamHelper.FormatObject(results);

            bool success;
            // A limit of 0 lets this read through, while the next test shows that a limit of 16
            // refuses the same kind of text.
            var read = Streams.StreamHelper.TryReadValue(text, out success, 0) as SyncReporting.SyncResults;

            Assert.True(success);
            Assert.NotNull(read);
            Assert.Equal(1, read.Errors);
        }

        [Fact]
        public void ObjectLargerThanTheLimitIsRefused()
        {
            string text = Streams.StreamHelper.FormatObject(new SyncReporting.SyncResults());

            bool success;
            // When the text is too large for the limit, the call reports failure through success
            // and returns null instead of throwing.
            object read = Streams.StreamHelper.TryReadValue(text, out success, 16);

            Assert.False(success);
            Assert.Null(read);
        }

        [Fact]
        public void ACompressedObjectIsReadBackOnlyWhenEachTypeItNamesIsAllowed()
        {
            string file = Path.GetTempFileName();
            try
            {
                // KeyValuePair<string,int> and both of its type arguments pass the allow list, so
                // the value loads back equal.
                Streams.StreamHelper.SaveCompressedObject(file, new KeyValuePair<string, int>("a", 1));
                Assert.Equal(new KeyValuePair<string, int>("a", 1), Streams.StreamHelper.LoadCompressedObject(file));

                // An allowed generic type with an argument the list does not allow is refused.
                Streams.StreamHelper.SaveCompressedObject(file, new KeyValuePair<Uri, int>(null, 1));
                Assert.Throws<ArgumentException>(() => Streams.StreamHelper.LoadCompressedObject(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    [Collection("Registry")]
    public class InstallPathsTests
    {
        [Fact]
        public void WithoutTheRegistryValuesThePathsAndVersionComeFromTheProgram()
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\IIS Extensions\DorvoDex\3"))
            {
                // The key's absence is checked first, since the later assertions rely on falling
                // back from missing registry values.
                Assert.Null(key);
            }

            Assert.Equal(string.Empty, Installation.InstallPaths.RegistryInstallPath);
            string programDirectory = Path.GetDirectoryName(typeof(Installation.InstallPaths).Assembly.Location);
            Assert.Equal(programDirectory, Installation.InstallPaths.WorkingDirectory);
            Assert.Equal(string.Empty, Installation.InstallPaths.ProgramFilesDeployPath);
            var fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(typeof(Installation.InstallPaths).Assembly.Location);
            Assert.Equal(new Version(fileVersion.FileVersion), Installation.InstallPaths.ProductVersion);
        }
    }
}
