using Microsoft.Win32;

namespace sv
{
    /// <summary>
    /// Reads values from the registry.
    /// </summary>
    internal static class RegistryReader
    {
        /// <summary>
        /// The value named valueName under root\subKeyPath as a string; null when the key or the
        /// value is absent.
        /// </summary>
        internal static string GetValue(RegistryKey root, string subKeyPath, string valueName)
        {
            using (RegistryKey key = root.OpenSubKey(subKeyPath))
            {
                if (key == null)
                {
                    return null;
                }
                object value = key.GetValue(valueName);
                return value == null ? null : value.ToString();
            }
        }

        /// <summary>
        /// The DWORD value named valueName under root\subKeyPath; 0 when the key or the value is
        /// absent.
        /// </summary>
        internal static int ReadInt(RegistryKey root, string subKeyPath, string valueName)
        {
            using (RegistryKey key = root.OpenSubKey(subKeyPath))
            {
                return key == null ? 0 : (int)key.GetValue(valueName, 0);
            }
        }

        /// <summary>
        /// The names of the subkeys of root\subKeyPath; none when the key is absent.
        /// </summary>
        internal static string[] GetSubKeyNames(RegistryKey root, string subKeyPath)
        {
            using (RegistryKey key = root.OpenSubKey(subKeyPath))
            {
                return key == null ? new string[0] : key.GetSubKeyNames();
            }
        }
    }
}
