/*
 * Stops a sync from deleting the metabase key for "Classic .NET AppPool" when the cached OS info
 * reports major version 6 or lower and the ProtectClassicAppPool feature toggle is on. The rule is
 * always enabled, and Delete is its only behaviour; the other members supply its name and resource
 * text.
 */
namespace Deployment.AppPools2
{
    [TargetAttributes.EnumTarget]
    internal class ClassicAppPoolProtectRule : kc.SyncRule
    {
        public override bool IsEnabled
        {
            get
            {
                return true;
            }
        }

        public override void Delete(SyncEngine.SyncContext context, fy.SyncItem destObject, fy.SyncItem sourceObject, ref bool proceed)
        {
            // A null destination item throws before any check runs.
            if (destObject == null)
            {
                throw new System.ArgumentNullException("destObject");
            }

            // Only a "metaKey" item at exactly this path matches, with case ignored, so
            // "/lm/w3svc/apppools/classic .net apppool" also matches.
            if (destObject.Name == "metaKey" && destObject.ProviderPath != null && destObject.ProviderPath.Equals("/LM/W3SVC/AppPools/Classic .NET AppPool", System.StringComparison.OrdinalIgnoreCase))
            {
                gv.OperatingSystemInfo systemInfo = App.SystemInfoCache.SystemInfoCache2.GetOrLoadSystemInfo( context,  States.ToggleState.Default );
                // A null system info lets the delete go ahead; a major version of 6 blocks it, but
                // 10 does not.
                if (systemInfo != null && systemInfo.MajorVersion <= 6 && rf.FeatureToggles.ProtectClassicAppPool)
                {
                    // Only this line sets proceed, and only to false, so in every other case the
                    // caller's value stays as it was.
                    proceed = false;
                }
            }
        }

        public override string ProviderName
        {
            get
            {
                return "ClassicAppPoolProtectRule";
            }
        }

        public override string DisplayName
        {
            get
            {
                return Deployment.Resources.StringResources.FriendlyNameRuleClassicAppPoolProtect;
            }
        }

        public override string Description2
        {
            get
            {
                return Deployment.Resources.StringResources.DescriptionRuleClassicAppPoolProtect;
            }
        }
    }
}
