/*
 * A sync rule, always enabled, that can only veto deletions. Delete acts only when system info
 * loaded with ToggleState.Off reports IIS 5 or older and system info loaded with ToggleState.On
 * reports IIS 6 or newer; then it keeps metabase properties the message catalog says not to delete
 * for that IIS version, and keeps the metaKey whose path is "AppPools". It never sets shouldDelete
 * to true.
 */
using System;
using App.Attributes;
using App.IisVersions;
using App.SystemInfoCache;
using TargetAttributes;
using Deployment.Resources;
using fy;
using gv;
using kc;
using ml;
using States;
using SyncEngine;

namespace SyncXp
{
    [EnumTarget]
    internal class XpSyncProvider : SyncRule
    { 
        public override bool IsEnabled
        {
            get
            {
                return true;
            }
        }

        public override void Delete(SyncContext context, SyncItem destItem, SyncItem srcItem, ref bool shouldDelete)
        {
            if (!IisVersionChecks.CheckIis5OrOlder(SystemInfoCache2.GetOrLoadSystemInfo(context, ToggleState.Off).IisMajorVersion))
            {
                return;
            }
            OperatingSystemInfo systemInfo = SystemInfoCache2.GetOrLoadSystemInfo(context, ToggleState.On);
            if (!IisVersionChecks.CheckIis6OrNewer(systemInfo.IisMajorVersion))
            {
                return;
            }

            ConfigAttribute pathParam;

            // The catalog is asked with the IIS major version from the ToggleState.On lookup.
            if (destItem.Name == "metaProperty")
            {
                SyncAttribute mp = new SyncAttribute(destItem);
                if (!SyncAttribute.MessageCatalog.ShouldDeleteProperty(mp.PropertyId, systemInfo.IisMajorVersion))
                {
                    shouldDelete = false;
                }
            }
            // The path comparison ignores case, so "apppools" is kept too; a metaKey without a
            // path attribute is left to the caller's decision.
            if (destItem.Name == "metaKey" &&
                destItem.Attributes.TryGetValue("path", out pathParam) &&
                pathParam.GetValue<string>().Equals(@"AppPools", StringComparison.OrdinalIgnoreCase))
            {
                shouldDelete = false;
            }
        }

        /// <summary>
        /// Gets a unique string to identify the provider
        /// </summary>
        public override string ProviderName
        {
            get
            {
                return "SyncXP";
            }
        }

        public override string DisplayName
        {
            get
            {
                return StringResources.FriendlyNameRuleSyncXP;
            }
        }

        public override string Description2
        {
            get
            {
                return StringResources.DescriptionRuleSyncXP;
            }
        }
    }
}
