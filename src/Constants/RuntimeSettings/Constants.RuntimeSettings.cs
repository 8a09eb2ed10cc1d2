/*
 * Holds two setting key names: one for the managed runtime version and one for its default.
 */
namespace Constants.RuntimeSettings
{
    internal static class RuntimeSettings2
    {
        internal const string ManagedRuntimeVersionKey = "managedRuntimeVersion";
        internal const string DefaultManagedRuntimeVersionKey = "defaultManagedRuntimeVersion";
    }
}
