using System;
using System.Reflection;

namespace yx
{
    /// <summary>
    /// Loads the database libraries the providers reach by reflection.
    /// </summary>
    internal static class EnvironmentInfo
    {
        /// <summary>
        /// True on Windows 8 (NT 6.2) and later.
        /// </summary>
        internal static bool IsWindows8OrLater
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                return os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 2);
            }
        }

        /// <summary>
        /// The assembly of that (full or simple) name, from the program's folder or the GAC.
        /// </summary>
        internal static Assembly LoadAssembly(string name)
        {
            return Assembly.Load(name);
        }
    }
}
