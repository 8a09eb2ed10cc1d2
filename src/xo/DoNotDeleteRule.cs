/*
 * Defines a sync rule that is always enabled and reports SkipDelete, with its name and texts
 * fixed.
 */
using Deployment.Resources;
using SyncEngine;

namespace xo
{
    /// <summary>
    /// Vetoes every delete on the destination; SyncRuleSet adds it while DoNotDelete is set.
    /// </summary>
    internal class DoNotDeleteRule : kc.SyncRule
    {
        public override bool IsEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Reported for every item; the rule has no settings that could turn it off.
        /// </summary>
        public override bool SkipDelete
        {
            get { return true; }
        }

        public override string ProviderName
        {
            get { return "DoNotDeleteRule"; }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameRuleDoNotDelete; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionRuleDoNotDelete; }
        }

        public override void Delete(SyncContext syncContext, fy.SyncItem destObject, fy.SyncItem deltaDestObject, ref bool noChildUpdate)
        {
            // Sets noChildUpdate to false and changes nothing else, leaving both items as they
            // are.
            noChildUpdate = false;
        }
    }
}
