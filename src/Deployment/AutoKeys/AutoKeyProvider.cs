/*
 * Provides the provider registered as auto, which adds no key attribute data and writes no
 * attributes. Its static BuildEntry turns a pair of sync items into a new item backed by an
 * in-memory XML configuration.
 */
using Attributes;
using aab;
using Deployment.Session;
using nb;
using acp;
using Providers4;
using fy;
using XmlConfig;

namespace Deployment.AutoKeys
{
    partial class AutoKeyProvider : ProviderBase
    {
        public const string AutoKeyName = "auto";
        public AutoKeyProvider(ProviderInfo provider, DeploymentContext context) : base(provider, context) { }
        public override AttributeData CreateKeyAttributeData()
        {
            return null;
        }

        public override string ProviderName
        {
            get
            {
                return AutoKeyName;
            }
        }

        public override void GetAttributes(AttributeWriter writer)
        {
        }

        /// <summary>
        /// The new item keeps the original item's path and parent, but its content and last-write
        /// time come from the previous item's key attribute, read through GetMemoryStreamContent.
        /// </summary>
        public static SyncItem BuildEntry(SyncItem originalSyncItem, SyncItem previousSyncItem)
        {
            return SyncItem.Create(
                                new XmlConfigProvider(null, originalSyncItem.Path, previousSyncItem.LastWriteTimeUtc, GetMemoryStreamContent(previousSyncItem.KeyAttribute)),
                                originalSyncItem.Parent);
        }
    }
}
