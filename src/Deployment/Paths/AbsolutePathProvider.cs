/*
 * Builds an item's absolute path, joining it to its parent metabase key's path when the item's own
 * key is not already absolute.
 */
namespace Deployment.Paths
{
    internal class AbsolutePathProvider : dk.ObjectResolver
    {
        public override string GetAbsolutePath(fy.SyncItem item)
        {
            if (item.Parent != null && item.Parent.Name == "metaKey" && !uj.MetabaseKeyHelper.IsAbsoluteKey( item ))
            {
                // For example, a parent path "/LM/W3SVC" and a key "1" give "/LM/W3SVC/1".
                return item.Parent.ProviderPath + "/" + item.KeyAttribute.GetValue<string>();
            }

            return item.KeyAttribute.GetValue<string>();
        }
    }
}
