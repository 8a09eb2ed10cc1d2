/*
 * Round-trips a fixed UTC time through the native time calls zip entries use: FILETIME to DOS date
 * and time and back, and FILETIME to local time and back. Each call must return true and give back
 * exactly the starting value.
 */
using System;
using Microsoft.Web.Deployment.ZipEntry;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The time calls zip entries use (kernel32, here its stand-in in stubs/kernel32).
    /// </summary>
    public class ZipTimeTests
    {
        [Fact]
        public void DosDateTimeReadsBackToTheSameTime()
        {
            // The time has whole, even seconds; DOS time keeps seconds in two-second steps, so an
            // odd second or any fraction would not read back exactly.
            long fileTime = new DateTime(2020, 5, 17, 13, 45, 30, DateTimeKind.Utc).ToFileTimeUtc();
            ushort fatDate, fatTime;
            long readBack;

            Assert.True(NativeMethods.FileTimeToDosDateTime(ref fileTime, out fatDate, out fatTime));
            Assert.True(NativeMethods.DosDateTimeToFileTime(fatDate, fatTime, out readBack));
            Assert.Equal(fileTime, readBack);
        }

        [Fact]
        public void LocalFileTimeReadsBackToTheSameTime()
        {
            long fileTime = new DateTime(2020, 5, 17, 13, 45, 30, DateTimeKind.Utc).ToFileTimeUtc();
            long localFileTime, readBack;

            // The local conversion applies the machine's time-zone offset, and converting back
            // must undo it exactly.
            Assert.True(NativeMethods.FileTimeToLocalFileTime(ref fileTime, out localFileTime));
            Assert.True(NativeMethods.LocalFileTimeToFileTime(ref localFileTime, out readBack));
            Assert.Equal(fileTime, readBack);
        }
    }
}
