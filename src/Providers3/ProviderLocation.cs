/*
 * Records where a provider sits, as a numeric source id plus a long offset. An instance is built
 * either from raw numbers or from a sync item; for a sync item, the provider is unwrapped from a
 * filtered-attribute wrapper before its id is looked up. A provider with no id makes that
 * constructor throw.
 */
using acp;
using fy;
using FilteredAttributes;
using Packages2;
using ja;
using xe;

namespace Providers3 {
    internal class ProviderLocation {
        private long offset;
        /// <summary>
        /// -1 means no id; TryGetSourceId also gives -1 when it fails.
        /// </summary>
        private int providerType = -1;

        #region ctor
        public ProviderLocation(int providerType, long offset) {
            #region Implementation
            this.providerType = providerType;
            this.offset = offset;
            #endregion
        }

        public ProviderLocation(SyncItem item, long offset) {
            #region Implementation
            // Only one wrapper level is removed; the id lookup uses the inner source.
            var filteredSource = item.Provider as FilteredAttributeSource;
            ProviderBase provider;
            if (filteredSource != null) {
                provider = filteredSource.InnerSource;
            } else {
                provider = item.Provider;
            }
            if (!TryGetSourceId(provider, out this.providerType)) {
                DeploymentBaseException exception = new DeploymentBaseException("UnexpectedIncompleteProviderType" + provider.GetType());
                throw exception;
            }

            this.offset = offset;
            #endregion
        }

        /// <summary>
        /// Tries PackageEntry first, then NestedProviderInfo through its PackageEntry; any other
        /// provider gives false with -1.
        /// </summary>
        private static bool TryGetSourceId(ProviderBase provider, out int sourceId) {
            #region Implementation
            PackageEntry entry;
            entry = provider as PackageEntry;
            if (entry != null) {
                sourceId = entry.SourceId;
                return true;
            }

            NestedProviderInfo nestedInfo;
            nestedInfo = provider as NestedProviderInfo;
            if (nestedInfo != null) {
                sourceId = nestedInfo.PackageEntry.SourceId;
                return true;
            }

            sourceId = -1;
            return false;
            #endregion
        }

        #endregion

        #region Properties

        public int ProviderType {
            get { return this.providerType; }
        }

        public long Offset {
            get { return this.offset; }
        }
        #endregion
    }
}
