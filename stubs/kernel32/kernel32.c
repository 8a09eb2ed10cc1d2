/*
 * Stand-in for the Windows kernel32.dll functions that dorvodex calls, implemented over POSIX.
 * Built by src/dorvodex.csproj off Windows as libkernel32.so next to the program; the program's
 * dorvodex.exe.config maps kernel32.dll to it (Mono's <dllmap>).
 *
 * Only the functions the program reaches off Windows are here:
 *   FileTimeToDosDateTime, DosDateTimeToFileTime, FileTimeToLocalFileTime,
 *   LocalFileTimeToFileTime  (Microsoft.Web.Deployment.ZipEntry.NativeMethods)
 *
 * Errors: with SetLastError=true Mono reads errno right after the call as the last Win32 error,
 * so a failing function stores the Windows error code in errno.
 */
#include <errno.h>
#include <stdint.h>
#include <time.h>

#define TRUE 1
#define FALSE 0
#define ERROR_INVALID_PARAMETER 87

/* 100-nanosecond intervals per second, and seconds from 1601-01-01 to 1970-01-01. */
#define TICKS_PER_SECOND 10000000LL
#define EPOCH_DIFFERENCE 11644473600LL

/*
 * A FILETIME as DOS date and time words, without time-zone conversion.
 * Date: day (bits 0-4), month (5-8), years since 1980 (9-15).
 * Time: seconds / 2 (bits 0-4), minute (5-10), hour (11-15).
 * Times before 1980 or after 2107 do not fit and fail with ERROR_INVALID_PARAMETER.
 */
int FileTimeToDosDateTime(const int64_t *fileTime, uint16_t *fatDate, uint16_t *fatTime)
{
    time_t seconds;
    struct tm t;

    if (fileTime == NULL || fatDate == NULL || fatTime == NULL || *fileTime < 0) {
        errno = ERROR_INVALID_PARAMETER;
        return FALSE;
    }

    seconds = (time_t)(*fileTime / TICKS_PER_SECOND - EPOCH_DIFFERENCE);
    if (gmtime_r(&seconds, &t) == NULL || t.tm_year < 80 || t.tm_year > 207) {
        errno = ERROR_INVALID_PARAMETER;
        return FALSE;
    }

    *fatDate = (uint16_t)(((t.tm_year - 80) << 9) | ((t.tm_mon + 1) << 5) | t.tm_mday);
    *fatTime = (uint16_t)((t.tm_hour << 11) | (t.tm_min << 5) | (t.tm_sec / 2));
    return TRUE;
}

/*
 * DOS date and time words as a FILETIME, without time-zone conversion (the inverse of
 * FileTimeToDosDateTime). A month or day of 0 fails with ERROR_INVALID_PARAMETER.
 */
int DosDateTimeToFileTime(uint16_t fatDate, uint16_t fatTime, int64_t *fileTime)
{
    struct tm t = {0};
    time_t seconds;

    if (fileTime == NULL || ((fatDate >> 5) & 0x0F) == 0 || (fatDate & 0x1F) == 0) {
        errno = ERROR_INVALID_PARAMETER;
        return FALSE;
    }

    t.tm_year = (fatDate >> 9) + 80;
    t.tm_mon = ((fatDate >> 5) & 0x0F) - 1;
    t.tm_mday = fatDate & 0x1F;
    t.tm_hour = fatTime >> 11;
    t.tm_min = (fatTime >> 5) & 0x3F;
    t.tm_sec = (fatTime & 0x1F) * 2;
    seconds = timegm(&t);

    *fileTime = ((int64_t)seconds + EPOCH_DIFFERENCE) * TICKS_PER_SECOND;
    return TRUE;
}

/* The local time zone's current offset from UTC, in 100-nanosecond ticks (as Windows, the bias in
 * force now is used for any time). */
static int64_t CurrentBiasTicks(void)
{
    time_t now = time(NULL);
    struct tm t;

    if (localtime_r(&now, &t) == NULL) {
        return 0;
    }
    return (int64_t)t.tm_gmtoff * TICKS_PER_SECOND;
}

/* A UTC FILETIME as local time. */
int FileTimeToLocalFileTime(const int64_t *fileTime, int64_t *localFileTime)
{
    if (fileTime == NULL || localFileTime == NULL) {
        errno = ERROR_INVALID_PARAMETER;
        return FALSE;
    }
    *localFileTime = *fileTime + CurrentBiasTicks();
    return TRUE;
}

/* A local FILETIME as UTC (the inverse of FileTimeToLocalFileTime). */
int LocalFileTimeToFileTime(const int64_t *localFileTime, int64_t *fileTime)
{
    if (fileTime == NULL || localFileTime == NULL) {
        errno = ERROR_INVALID_PARAMETER;
        return FALSE;
    }
    *fileTime = *localFileTime - CurrentBiasTicks();
    return TRUE;
}
