/*
 * Sync rule that stops a createApp item from proceeding when the item's appExists attribute reads
 * true. It is always enabled, skips deletes, and runs at priority 0.55.
 */
using System;
using Deployment.Resources;
using SyncEngine;
using TargetAttributes;
using kc;
using fy;
using ml;

namespace ApplicationRules
{
    [EnumTarget]
    internal class ApplicationExistsRule : SyncRule
    {
        /// <summary>
        /// This is a mutable static, and Priority reads it on every call, so assigning it changes
        /// the priority of all instances.
        /// </summary>
        internal static double DefaultPriority = 0.55;

        public ApplicationExistsRule()
        {
        }

        public override double Priority
        {
            get { return DefaultPriority; }
        }

        public override bool IsEnabled
        {
            get { return true; }
        }

        public override bool SkipDelete
        {
            get { return true; }
        }

        public override void Update(SyncContext context, SyncItem sourceObject, ref SyncItem destObject, ref bool proceed)
        {
            RejectExistingApp(sourceObject, ref proceed);
        }

        internal static void RejectExistingApp(SyncItem sourceObject, ref bool proceed)
        {
            ConfigAttribute parameter;

            // Only ever clears proceed, and an earlier false is kept. The attribute is compared
            // with true.ToString(), which is True, ignoring case, so true and TRUE also match.
            if (proceed &&
                sourceObject.Name == "createApp" &&
                sourceObject.Attributes.TryGetValue("appExists", out parameter) &&
                string.Equals(parameter.GetValue<string>(), true.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                proceed = false;
            }
        }

        public override string ProviderName
        {
            get { return "ApplicationExistsRule"; }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameRuleApplicationExistsRule; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionRuleApplicationExistsRule; }
        }
    }
}
