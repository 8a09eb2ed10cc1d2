using System.Reflection;
using System.Diagnostics;
using System;

namespace VersionInfo2
{
    class AssemblyVersionInfo
    {
        static Version _iis7Version = new Version(7, 1, 438, 0);
        static Version _iis7pt1Version = new Version(7, 1, 600, 0);

        private string _msg;
        private Version _v;

        public static Version LegacyVersion
        {
            get { return _iis7Version; }
        }

        public static Version ModernVersion
        {
            get { return _iis7pt1Version; }
        }

        public AssemblyVersionInfo(Assembly assemblyThatContainsIISVersionInfo)
        {
            FileVersionInfo fileVersionInformation = System.Diagnostics.FileVersionInfo.GetVersionInfo(assemblyThatContainsIISVersionInfo.Location);
            _v = new Version(fileVersionInformation.FileMajorPart,
                                            fileVersionInformation.FileMinorPart,
                                            fileVersionInformation.FileBuildPart,
                                            fileVersionInformation.FilePrivatePart);
            // The product version string is stored as found and can differ from the numeric file
            // version. FileVersionInfo gives null when the resource has no such value.
            _msg = fileVersionInformation.ProductVersion;
        }

        public Version FileVersion
        {
            get { return _v; }
        }

        public string ProductVersion
        {
            get { return _msg; }
        }
    }
}
