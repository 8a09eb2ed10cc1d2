/*
 * Reports whether .NET Framework 3.5, or any later version, is installed by reading the version
 * subkeys under the NDP key of the local machine registry. The static constructor runs the scan
 * once, before first use, and caches both flags. Any exception during the scan is swallowed, so an
 * unreadable registry reports false for both. Each subkey is checked directly and through its
 * "Full" child, and a version found twice is kept once.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Win32;

namespace FrameworkDetection {

    internal static class DotNetVersionDetector {
        private static bool isNet35OrHigher;
        private static bool isNet35Installed;
        private static Collection<Version> installedVersions;

        static DotNetVersionDetector() {
            isNet35OrHigher = false;
            isNet35Installed = false;
            installedVersions = new Collection<Version>();
            try {
                installedVersions = GetInstalledVersions();
                foreach (Version version in installedVersions) {
                    // && binds tighter than ||, so 4.0 and 3.5 set the flag while 3.0 and 2.0 do
                    // not.
                    if (version.Major > 3 || version.Major == 3 && version.Minor >= 5) {
                        isNet35OrHigher = true;
                    }
                    if (version.Major == 3 && version.Minor == 5) {
                        isNet35Installed = true;
                    }
                }
            } catch (Exception) {
            }
        }

        public static bool IsNet35OrHigher() {
            return isNet35OrHigher;
        }

        public static bool IsNet35Installed() {
            return isNet35Installed;
        }

        private static Collection<Version> GetInstalledVersions() {
            Collection<Version> versions = new Collection<Version>();
            using (RegistryKey ndpKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP")) {
                if (ndpKey != null) {
                    foreach (string subKeyName in ndpKey.GetSubKeyNames()) {
                        AddVersion(ndpKey, subKeyName, versions, false);
                        AddVersion(ndpKey, subKeyName, versions, true);
                    }
                }
            }
            return versions;
        }

        private static void AddVersion(RegistryKey ndpKey, string subKeyName, Collection<Version> versions, bool fullProfile) {
            if (ndpKey == null) {
                return;
            }
            try {
                RegistryKey versionKey = null;
                if (fullProfile) {
                    // If the named subkey cannot be opened, OpenSubKey returns null and the
                    // chained call throws. The catch below then drops that name.
                    versionKey = ndpKey.OpenSubKey(subKeyName).OpenSubKey("Full");
                } else {
                    versionKey = ndpKey.OpenSubKey(subKeyName);
                }
                if (versionKey != null) {
                    using (versionKey) {
                        // Convert.ToInt32 turns a missing Install value (null) into 0, so a key
                        // without Install=1 adds nothing.
                        if (Convert.ToInt32(versionKey.GetValue("Install"), CultureInfo.InvariantCulture) == 1) {
                            string versionText = Convert.ToString(versionKey.GetValue("Version"), CultureInfo.InvariantCulture);
                            if (string.IsNullOrEmpty(versionText)) {
                                // With no Version value, the key name stands in for it, minus a
                                // leading "v": "v3.5" gives "3.5". A name like "v4" gives "4",
                                // which Version cannot parse, so it throws and the catch drops it.
                                if (subKeyName.StartsWith("v", StringComparison.OrdinalIgnoreCase)) {
                                    versionText = subKeyName.Substring(1);
                                } else {
                                    versionText = subKeyName;
                                }
                            }
                            Version version = new Version(versionText);
                            if (!versions.Contains(version)) {
                                versions.Add(version);
                            }
                        }
                    }
                }
            } catch (Exception) {
            }
        }
    }
}
