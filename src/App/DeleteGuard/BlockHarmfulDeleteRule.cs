/*
 * A filter rule that protects objects of every registered provider whose permission flags include
 * HarmfulDelete. The protected names are collected once from the provider registry, when the type
 * is first initialized. After that, Contains answers with a case-insensitive lookup, so providers
 * registered later are never considered.
 */
using System;
using Deployment.Resources;
using PathGuards;
using TargetAttributes;

namespace App.DeleteGuard
{
    [EnumTarget]
    internal class BlockHarmfulDeleteRule : ProtectedItemFilter
    {
        private static SetCollections.SetCollection<string> _protectedNames = CollectProtectedNames();

        public BlockHarmfulDeleteRule() : base(true, "BlockHarmfulDeleteOperations", StringResources.FriendlyNameRuleBlockHarmfulDeleteOperations, StringResources.DescriptionRuleBlockHarmfulDeleteOperations, StringResources.BlockHarmfulProviderDelete)
        {
        }

        internal override bool Contains(string name)
        {
            return _protectedNames.Contains(name);
        }

        /// <summary>
        /// The names of the providers whose objects the rule keeps from being deleted.
        /// </summary>
        private static SetCollections.SetCollection<string> CollectProtectedNames()
        {
            // Ordinal ignore-case comparison makes "SystemInfo" and "systemInfo" match the same
            // entry.
            SetCollections.SetCollection<string> names = new SetCollections.SetCollection<string>(StringComparer.OrdinalIgnoreCase);
            foreach (yb.ProviderBase provider in ip.DeploymentProviderRegistry.ProviderFactories)
            {
                if (IsHarmfulDeleteBlocked(provider))
                {
                    names.Add(provider.Name);
                }
            }
            return names;
        }

        /// <summary>
        /// Every HarmfulDelete bit must be set. A kind of Administrator | HarmfulDelete | ReadOnly,
        /// as SystemInfoProvider returns, passes the test.
        /// </summary>
        internal static bool IsHarmfulDeleteBlocked(yb.ProviderBase provider)
        {
            // All providers whose required permissions include HarmfulDelete are treated as
            // blocked.
            return (provider.ProviderKind & Permissions.PermissionFlags.HarmfulDelete) == Permissions.PermissionFlags.HarmfulDelete;
        }
    }
}
