/*
 * Reads HKLM string values and lists of subkey names, with a flag that selects the 64-bit view.
 */
namespace Registry {
    internal interface IRegistryReader {
        string GetHKLMKeyValue(string keyPath, string valueName, bool use64BitView);
        System.Collections.Generic.List<string> GetHKLMSubKeys(string keyPath, bool use64BitView);
    }
}
