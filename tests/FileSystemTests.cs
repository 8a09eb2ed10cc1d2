/*
 * Checks small file-system helpers. FileSystem4.FileEntry reports size, name, write time and
 * attributes of a path, and only fails when a property is read. FileTimes.FileTimeConverter packs
 * a time into DOS date and time words. FileStreams.FileStreamFactory opens a path written with
 * backslashes.
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    public class FileSystemTests
    {
        [Fact]
        public void FileEntryReportsTheFileItNames()
        {
            string path = Path.GetTempFileName();
            try
            {
                // 1234 zero bytes give a known size to compare with FileSize.
                File.WriteAllBytes(path, new byte[1234]);
                var entry = new FileSystem4.FileEntry(path);

                Assert.Equal(1234L, entry.FileSize);
                Assert.Equal(Path.GetFileName(path), entry.Label);
                Assert.Equal(File.GetLastWriteTimeUtc(path), entry.LastWriteTime);
                // The Directory bit must be clear for a plain file.
                Assert.Equal(0, (int)(entry.Attributes & FileAttributes.Directory));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FileEntryOfAMissingFileReportsNotFound()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The constructor does not touch the disk; the error appears only when FileSize is
            // read, and it carries the missing path as FileName.
            var entry = new FileSystem4.FileEntry(path);

            var ex = Assert.Throws<FileNotFoundException>(() => entry.FileSize);
            Assert.Equal(path, ex.FileName);
        }

        [Fact]
        public void FileTimeBecomesDosDateAndTimeWords()
        {
            // 2020-05-17 13:45:31 UTC: date (40 << 9) | (5 << 5) | 17, time (13 << 11) | (45 << 5) | 31 / 2.
            var dos = FileTimes.FileTimeConverter.ToDosDateTime(new DateTime(2020, 5, 17, 13, 45, 31, DateTimeKind.Utc));

            // 40 << 9 = 20480, plus 5 << 5 = 160, plus 17 gives 20657.
            Assert.Equal(20657, dos.DateValue);
            // 13 << 11 = 26624, plus 45 << 5 = 1440, plus 31 / 2 = 15 gives 28079. The odd second
            // is lost.
            Assert.Equal(28079, dos.TimeValue);
        }

        [Fact]
        public void AFileStreamOpenedWithBackslashesWritesUnderTheFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // The backslash separator has to be turned into a path inside the folder, since
                // the assertion reads c.txt from within it.
                using (FileStream stream = FileStreams.FileStreamFactory.OpenFileStream(folder + "\\c.txt", FileMode.Create, FileAccess.Write))
                {
                    // Byte 65 is ASCII 'A', the text read back below.
                    stream.WriteByte(65);
                }

                Assert.Equal("A", File.ReadAllText(Path.Combine(folder, "c.txt")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
