/*
 * Holds one SyncItem, set only by the constructor and read through CachedAttribute; the item may
 * be null.
 */
using fy;

namespace App.AttributeCaching
{
    internal class AttributeCache
    {
        private SyncItem _cachedAttribute;

        public AttributeCache(SyncItem cachedAttribute)
        {
            _cachedAttribute = cachedAttribute;
        }

        public SyncItem CachedAttribute
        {
            get { return _cachedAttribute; }
        }
    }
}
