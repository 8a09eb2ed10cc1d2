using System;
using fy;

namespace hm
{
    /// <summary>
    /// Finds the items of an application pool's tree.
    /// </summary>
    internal static class AppPoolNameResolver
    {
        /// <summary>
        /// The first child of parent of the given kind whose key attribute is key; null when there
        /// is none.
        /// </summary>
        internal static SyncItem FindChild(SyncItem parent, string kind, string key)
        {
            foreach (SyncItem child in parent.GetChildren())
            {
                if (child.Name == kind && child.KeyAttribute != null && string.Equals(child.KeyAttribute.GetValue<string>(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }
            }
            return null;
        }
    
        /// <summary>
        /// The name on a newer web server of an application pool an IIS 6 metabase names by its
        /// key (the key's name); false for an empty key.
        /// </summary>
        internal static bool Resolve(string keyName, out string appPoolName)
        {
            appPoolName = keyName;
            return !string.IsNullOrEmpty(keyName);
        }
    }
}
