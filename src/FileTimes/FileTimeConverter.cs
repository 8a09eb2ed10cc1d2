/*
 * Converts a DateTime or a raw Windows file time into a DOS date/time pair. It calls the native
 * FileTimeToDosDateTime, which fills the DateValue and TimeValue fields of a zeroed struct.
 */
using System;
using App.Util.Dates;

namespace FileTimes
{
    static class FileTimeConverter
    {
        public static DosDateTime ToDosDateTime(DateTime dateTime)
        {
            // DateTime.ToFileTime converts a local time to UTC before producing the file time.
            return ToDosDateTimeFromFileTime(dateTime.ToFileTime());
        }

        public static DosDateTime ToDosDateTimeFromFileTime(long fileTime)
        {
            DosDateTime dateTimePart = default(DosDateTime);
            Microsoft.Web.Deployment.ZipEntry.NativeMethods.FileTimeToDosDateTime(ref fileTime, out dateTimePart.DateValue, out dateTimePart.TimeValue);

            return dateTimePart;
        }       
    }
}
