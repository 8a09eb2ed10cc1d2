/*
 * Holds the key "path", both as a constant and as the only entry of the default paths array.
 */
namespace kv
{
    internal static class ProviderPathFilters
    {
        internal const string PathKey = "path";

        /// <summary>
        /// Returns the same array on every call.
        /// </summary>
        internal static string[] DefaultPaths
        {
            get { return defaultPaths; }
        }

        private static string[] defaultPaths = new string[] { "path" };
    }
}
