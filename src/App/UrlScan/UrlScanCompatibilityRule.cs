using Deployment.Resources;
using SyncEngine;
using TargetAttributes;
using fy;
using ml;

namespace App.UrlScan
{
    [EnumTarget]
    internal class UrlScanCompatibilityRule : kc.SyncRule
    {
        public override bool IsEnabled
        {
            get { return true; }
        }

        public override int CompareAttribute(SyncContext context, SyncItem sourceItem, ConfigAttribute sourceAttribute, SyncItem destItem, ConfigAttribute destAttribute, int result)
        {
            // For the urlScanConfig section, a difference in applyToWebDAV is ignored. A
            // configuration element has no Path (it is matched by its place), so the element's
            // place below its root (its StreamPath) tells whether it is urlScanConfig's.
            if (result != 0 && destAttribute.Name.Equals("applyToWebDAV") && destItem.StreamPath.Contains("urlScanConfig"))
            {
                return 0;
            }
            return result;
        }

        public override void Delete(SyncContext context, SyncItem item, SyncItem destItem, ref bool proceed)
        {
            // hiddenSegments under urlScanConfig are never deleted from the destination.
            if (item.Name.Equals("hiddenSegments") && destItem.StreamPath.Contains("urlScanConfig"))
            {
                proceed = false;
            }
        }

        public override string ProviderName
        {
            get { return "UrlScanSkipIncompat"; }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameRuleUrlScanSkipIncompat; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionRuleUrlScanSkipIncompat; }
        }
    }
}
