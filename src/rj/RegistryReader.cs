/*
 * Reads string values and sub-key names under HKEY_LOCAL_MACHINE through an explicitly chosen
 * registry view; a missing key gives null or an empty list instead of an error.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace rj
{
    /// <summary>
    /// Reads HKEY_LOCAL_MACHINE in its 64-bit or 32-bit view.
    /// </summary>
    internal class RegistryReader : Registry.IRegistryReader
    {
        public string GetHKLMKeyValue(string keyPath, string valueName, bool use64BitView)
        {
            using (RegistryKey key = Open(keyPath, use64BitView))
            {
                // A value of another kind, such as a DWORD, is not a string and comes back null.
                return key == null ? null : key.GetValue(valueName) as string;
            }
        }

        public List<string> GetHKLMSubKeys(string keyPath, bool use64BitView)
        {
            using (RegistryKey key = Open(keyPath, use64BitView))
            {
                return new List<string>(key == null ? new string[0] : key.GetSubKeyNames());
            }
        }

        private static RegistryKey Open(string keyPath, bool use64BitView)
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, use64BitView ? RegistryView.Registry64 : RegistryView.Registry32))
            {
                // The opened sub-key is a separate handle, so it stays usable after the base key
                // is disposed.
                return root.OpenSubKey(keyPath);
            }
        }
    }
}
