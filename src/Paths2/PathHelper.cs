/*
 * Provides string-level path helpers: separator tests, case-insensitive path comparison, rooted
 * and drive checks, and joining of Windows and URL paths. Apart from IsRootedSafe, which defers to
 * Path.IsPathRooted, and ProgramFilesPath, which reads environment variables, the helpers work on
 * the characters of the strings without touching the file system.
 */
using System;
using System.Globalization;
using System.IO;
using Delimiters;
using jc;

namespace Paths2
{
    internal static class PathHelper
    {
        private static string _programFilesPath;

        public static bool IsDirectorySeparator(char c)
        {
            if (c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar)
            {
                return true;
            }
            return false;
        }

        internal static string ProgramFilesPath
        {
            get
            {
                // The x86 folder is preferred, with ProgramFiles as the fallback. The value is
                // cached only once it is non-empty, so if neither variable is set both are read
                // again on every access.
                if (string.IsNullOrEmpty(_programFilesPath))
                {
                    _programFilesPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                    if (string.IsNullOrEmpty(_programFilesPath))
                    {
                        _programFilesPath = Environment.GetEnvironmentVariable("ProgramFiles");
                    }
                }
                return _programFilesPath;
            }
        }

        internal static bool PathsEqual(string first, string second)
        {
            // Two nulls, or two strings that are equal ignoring case, match at once; after that, a
            // null or empty value on either side means no match.
            if (string.Equals(first, second, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second))
            {
                return false;
            }

            first = first.Replace('/', '\\');
            second = second.Replace('/', '\\');
            // Splitting drops empty entries, so doubled or trailing separators in the split set
            // add no parts. For example, 'C:/Web//site/' and 'c:\web\Site' both reduce to C:, Web
            // and site and compare equal part by part, ignoring case.
            string[] firstParts = first.Split(PathSeparators.BackSlashChars, StringSplitOptions.RemoveEmptyEntries);
            string[] secondParts = second.Split(PathSeparators.BackSlashChars, StringSplitOptions.RemoveEmptyEntries);
            if (firstParts.Length == secondParts.Length)
            {
                for (int i = 0; i < firstParts.Length; i++)
                {
                    if (!string.Equals(firstParts[i], secondParts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public static bool IsFtpPath(string path)
        {
            if (!string.IsNullOrEmpty(path) && path.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts drive paths like "C:\x" and UNC or device paths starting with two separators. On
        /// platforms other than Windows, a path rooted at "/" counts too.
        /// </summary>
        public static bool IsFullyQualified(string path)
        {
            if (RuntimeContext.IsNonWindowsPlatform)
            {
                // On this branch 'C:\x', 'C:/x' and '/x' qualify, but '\\server' does not.
                return !string.IsNullOrEmpty(path) && (path[0] == '/' || path.Length > 2 && path[1] == ':' && (path[2] == '\\' || path[2] == '/'));
            }
            // Three characters are the minimum: 'C:\' qualifies, while 'C:' and the drive-relative
            // 'C:x' do not. Both backslash and forward slash count as separators, so '//server'
            // and '\\server' qualify through the second test.
            if (string.IsNullOrEmpty(path) || path.Length < 3)
            {
                return false;
            }
            if (path[1] == Path.VolumeSeparatorChar && IsDirectorySeparator(path[2]))
            {
                return true;
            }
            if (IsDirectorySeparator(path[0]) && IsDirectorySeparator(path[1]))
            {
                return true;
            }
            return false;
        }

        public static string CombineWindowsPath(string basePath, string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
            {
                return basePath;
            }
            if (string.IsNullOrEmpty(basePath))
            {
                return relativePath;
            }
            // Only the relative part has '/' turned into '\' and its leading separators removed;
            // the base keeps its own slashes. For example, 'C:\a' with '/b/c' gives 'C:\a\' plus
            // 'b\c', which is 'C:\a\b\c'.
            relativePath = relativePath.Replace('/', '\\');
            basePath = EnsureBackslash(basePath);
            relativePath = relativePath.TrimStart('\\');
            return basePath + relativePath;
        }

        public static string CombineUrlPath(string basePath, string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
            {
                return basePath;
            }
            if (string.IsNullOrEmpty(basePath))
            {
                return relativePath;
            }
            basePath = EnsureForwardSlash(basePath);
            relativePath = relativePath.TrimStart('/');
            return basePath + relativePath;
        }

        public static string EnsureForwardSlash(string path)
        {
            return AppendIfMissing(path, "/");
        }

        public static string EnsureBackslash(string path)
        {
            return AppendIfMissing(path, "\\");
        }

        private static string AppendIfMissing(string path, string suffix)
        {
            // An empty path becomes the suffix alone, so EnsureBackslash of an empty string
            // returns a single backslash.
            if (string.IsNullOrEmpty(path))
            {
                return suffix;
            }
            if (path.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }
            return path + suffix;
        }

        public static bool IsPhysicalDevicePath(string path)
        {
            // Accepts exactly the six-character form that GetDrivePrefix produces, such as \\.\C:,
            // and nothing longer. The path must not be null.
            if (path.StartsWith("\\\\.\\", StringComparison.OrdinalIgnoreCase) && path.EndsWith(":", StringComparison.OrdinalIgnoreCase) && path.Length == 6)
            {
                return true;
            }
            return false;
        }

        public static bool HasDriveLetter(string path)
        {
            if (string.IsNullOrEmpty(path) || path.Length < 3)
            {
                return false;
            }
            if (path[1] == Path.VolumeSeparatorChar && IsDirectorySeparator(path[2]))
            {
                return true;
            }
            return false;
        }

        public static bool IsRootedSafe(string path)
        {
            try
            {
                // Any exception that Path.IsPathRooted throws is reported as false instead of
                // being passed on.
                if (Path.IsPathRooted(path))
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static string GetDrivePrefix(string path)
        {
            if (HasDriveLetter(path))
            {
                // With {0} being a single backslash, drive C yields \\.\C:, the six-character form
                // that IsPhysicalDevicePath accepts. Paths without a drive letter give an empty
                // string.
                return string.Format(CultureInfo.CurrentCulture, "{0}{0}.{0}{1}:", "\\", path[0]);
            }
            return string.Empty;
        }
    }
}
