/*
 * Sync rule, always enabled, whose update step hands the source item and the target state to
 * ApplicationPoolProvider.ApplyApplicationPool.
 */
using Deployment.Providers.ApplicationPool;
using Deployment.Resources;
using fy;
using kc;
using SyncEngine;
using TargetAttributes;

namespace Rules2
{
    [EnumTarget]
    internal class ApplicationCreationRule : SyncRule
    {
        public override double Priority
        {
            get { return 0.5; }
        }

        public override bool IsEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Only the source and toState are passed on; parentContext and handled are left untouched,
        /// so this rule never marks the item as handled itself.
        /// </summary>
        public override void Update(SyncContext parentContext, SyncItem source, ref SyncItem toState, ref bool handled)
        {
            ApplicationPoolProvider.ApplyApplicationPool(source, toState);
        }

        public override string ProviderName
        {
            get { return "CreateApplicationRule"; }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameRuleCreateApplicationRule; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionRuleCreateApplicationRule; }
        }
    }
}
