namespace uj
{
    internal static class MetabaseKeyHelper
    {
        /// <summary>
        /// True when the item's key is a full metabase path (/LM/...) rather than a name below its
        /// parent key.
        /// </summary>
        internal static bool IsAbsoluteKey(fy.SyncItem item)
        {
            return item.KeyAttribute != null && item.KeyAttribute.GetValue<string>().StartsWith("/");
        }
    }
}
