/*
 * Reports the process bitness and reads two environment settings. Is64Bit and Is32Bit come from
 * the pointer size on every call. The operating-system check and the environment values are read
 * once and cached in static fields.
 */
using System;

namespace abs
{
    internal static class RuntimeEnvironment
    {
        private static bool? _is64Bit = null;
        private static string _httpUserAgent;
        private static bool? _renameLockedFiles;

        public static bool Is64Bit
        {
            get
            {
                // IntPtr.Size returns size of a pointer in bytes; so 8 implies 64 bit.
                return IntPtr.Size == 8;
            }
        }

        public static bool Is32Bit
        {
            get
            {
                // IntPtr.Size returns size of a pointer in bytes; so 4 implies 32 bit.
                return IntPtr.Size == 4;
            }
        }

        /// <summary>
        /// True for a 32-bit process on a 64-bit Windows, where both conditions hold.
        /// </summary>
        public static bool IsWow32OnWin64
        {
            get
            {
                return Is32Bit && IsOperatingSystem64Bit;
            }
        }

        public static string HttpUserAgent
        {
            get
            {
                // GetSafeEnvVarValue never returns null, so an unset variable is cached as empty
                // and read only once.
                if (_httpUserAgent == null)
                {
                    _httpUserAgent = GetSafeEnvVarValue("DORVODEX_HTTP_USER_AGENT");
                }
                return _httpUserAgent;
            }
        }

        public static bool RenameLockedFiles
        {
            get
            {
                if (!_renameLockedFiles.HasValue)
                {
                    // Only the exact value "1" turns this on; "true" or " 1" leave it off.
                    _renameLockedFiles = string.Equals(GetSafeEnvVarValue("DORVODEX_RENAME_LOCKED_FILES"), "1");
                }
                return _renameLockedFiles.Value;
            }
        }

        private static bool IsOperatingSystem64Bit
        {
            get
            {
                if (!_is64Bit.HasValue)
                {
                    // Windows sets PROCESSOR_ARCHITEW6432 only for 32-bit processes under WOW64. A
                    // 64-bit process therefore gets false here, which is why this is used only
                    // together with Is32Bit.
                    _is64Bit = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"));
                }
                return _is64Bit.Value;
            }
        }

        /// <summary>
        /// Any exception while reading, and an unset variable, both give an empty string.
        /// </summary>
        private static string GetSafeEnvVarValue(string envVar)
        {
            string envVarValue = null;
            try
            {
                envVarValue = Environment.GetEnvironmentVariable(envVar);
            }
            catch (Exception)
            {
            }

            return envVarValue ?? string.Empty;
        }
    }
}
