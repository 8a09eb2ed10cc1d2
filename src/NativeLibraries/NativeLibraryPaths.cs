/*
 * Gives the path of the native library axnative.dll under an x86 or x64 folder, both for the
 * current process's bitness and for the other one.
 */
using Paths2;

namespace NativeLibraries
{
    static class NativeLibraryPaths
    {
        private const string NativeLibraryName = "axnative.dll";

        internal static string CurrentPlatformPath
        {
            get { return GetPath(abs.RuntimeEnvironment.Is32Bit); }
        }

        internal static string OtherPlatformPath
        {
            get { return GetPath(!abs.RuntimeEnvironment.Is32Bit); }
        }

        private static string GetPath(bool is32Bit)
        {
            // Any environment that is not 32-bit maps to the x64 folder.
            if (!is32Bit)
            {
                return PathHelper.CombineWindowsPath("x64", NativeLibraryName);
            }

            return PathHelper.CombineWindowsPath("x86", NativeLibraryName);
        }
    }
}
