/*
 * Decides, during a sync between a source and a destination server, whether the WAMUserName and
 * WAMUserPass metabase properties are carried over. The add, update, delete and compare hooks all
 * lead to two checks: ShouldResolveValues for a property item and ShouldDeleteValues for the
 * metaKey that holds it. Each check loads both servers' system info and branches three ways: both
 * sides IIS 5 or older, only one side, or neither. Across versions the values under /LM/W3SVC are
 * held back; on the same newer version they move only where the identity type is SpecificUser. A
 * refusal clears performOperation; nothing is thrown.
 */
using System;
using App.Attributes;
using App.IisVersions;
using App.SystemInfoCache;
using Deployment.Resources;
using fy;
using gv;
using hm;
using kc;
using ml;
using States;
using SyncEngine;
using TargetAttributes;
using va;

namespace AppPoolIdentity
{
    [EnumTarget]
    internal class AppPoolIdentityProvider : SyncRule
    {
        public override bool IsEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Changes a reported difference into a match in one case only: both sides are the name
        /// attribute of a metaProperty, both name the same WAMUserName or WAMUserPass, and
        /// ShouldResolveValues refuses the right-hand item. The engine then sees nothing to sync. A
        /// match that is already 0 is returned at once, and every other pair keeps compareResult.
        /// </summary>
        public override int CompareAttribute(SyncContext txn, SyncItem left, ConfigAttribute leftAttr, SyncItem right, ConfigAttribute rightAttr, int compareResult)
        {
            if (compareResult == 0) return 0;
            if (right.Name.Equals("metaProperty") && rightAttr.Name.Equals("name"))
            {
                if ((rightAttr.GetValue<string>().Equals("WAMUserName") || rightAttr.GetValue<string>().Equals("WAMUserPass")))
                {
                    if (left.Name.Equals("metaProperty") && leftAttr.Name.Equals("name") && leftAttr.GetValue<string>().Equals(rightAttr.GetValue<string>()) && !ShouldResolveValues(txn, right))
                        return 0;
                }
            }
            return compareResult;
        }

        /// <summary>
        /// This hook can only veto. performOperation is cleared when the new item may not be
        /// resolved and is never set back to true, so a veto made elsewhere stands.
        /// </summary>
        public override void AddChild(SyncContext txn, SyncItem parent, ref SyncItem child, ref bool performOperation)
        {
            if (!ShouldResolveValues(txn, child))
            {
                performOperation = false;
            }
            return;
        }

        /// <summary>
        /// Applies the same veto as AddChild, judged on the incoming item rather than on the one it
        /// replaces.
        /// </summary>
        public override void Update(SyncContext txn, SyncItem oldChild, ref SyncItem newChild, ref bool performOperation)
        {
            if (!ShouldResolveValues(txn, newChild))
            {
                performOperation = false;
            }
            return;
        }

        public override void Delete(SyncContext txn, SyncItem parent, SyncItem child, ref bool performOperation)
        {
            // When the context reports IsDeleting, the operation goes ahead untouched.
            if (txn.IsDeleting) return;

            // Here the parent is the WAM metaProperty whose child is being removed. The decision
            // is made on that property's own parent, the metaKey. A property with no parent is
            // never vetoed.
            if (parent.Name.Equals("metaProperty"))
            {
                if (parent.KeyAttribute.GetValue<string>().Equals("WAMUserName") ||
                    parent.KeyAttribute.GetValue<string>().Equals("WAMUserPass"))
                {
                    if (parent.Parent != null && !ShouldDeleteValues(txn, parent.Parent))
                    {
                        performOperation = false;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Any item that is not a metaProperty is allowed. For a metaProperty, system info for both
        /// sides is fetched by ToggleState. If both sides are legacy the answer is true, if exactly
        /// one is legacy the cross-version check decides, and if neither is legacy the same-version
        /// check decides. Example: a legacy source with a newer destination takes the cross-version
        /// path, so a WAMUserPass directly under /LM/W3SVC is refused.
        /// </summary>
        private static bool ShouldResolveValues(SyncContext txn, SyncItem child)
        {
            if (!child.Name.Equals("metaProperty"))
            {
                return true;
            }

            OperatingSystemInfo from = SystemInfoCache2.GetOrLoadSystemInfo(txn, ToggleState.Source);
            OperatingSystemInfo to = SystemInfoCache2.GetOrLoadSystemInfo(txn, ToggleState.Destination);
            bool fromIsLegacy = IisVersionChecks.CheckIis5OrOlder(from);
            bool toIsLegacy = IisVersionChecks.CheckIis5OrOlder(to);

            if (fromIsLegacy && toIsLegacy)
            {
                return true;
            }

            if (fromIsLegacy || toIsLegacy)
            {
                return ShouldResolveValuesAcrossVersions(child);
            }
            return ShouldResolveValuesOnSameVersion(child);
        }

        /// <summary>
        /// Refuses only a WAM property that sits directly under the metaKey whose key is /LM/W3SVC,
        /// compared ignoring case. The same property under any other key passes, and so does an
        /// item with no key attribute.
        /// </summary>
        private static bool ShouldResolveValuesAcrossVersions(SyncItem obj)
        {
            if (obj.Name.Equals("metaProperty") && obj.KeyAttribute != null)
            {
                if (obj.KeyAttribute.GetValue<string>().Equals("WAMUserName") ||
                    obj.KeyAttribute.GetValue<string>().Equals("WAMUserPass"))
                {
                    if (obj.Parent != null && obj.Parent.Name.Equals("metaKey") && obj.Parent.KeyAttribute.GetValue<string>().Equals("/LM/W3SVC", StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// For a WAM property directly under any metaKey, the answer comes from that key's identity
        /// type. Every other item passes.
        /// </summary>
        private static bool ShouldResolveValuesOnSameVersion(SyncItem obj)
        {
            if (obj.Name.Equals("metaProperty") && obj.KeyAttribute != null)
            {
                if (obj.KeyAttribute.GetValue<string>().Equals("WAMUserName") ||
                    obj.KeyAttribute.GetValue<string>().Equals("WAMUserPass"))
                {
                    if (obj.Parent != null && obj.Parent.Name.Equals("metaKey"))
                    {
                        return IsIdentityCompatible(obj.Parent);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the same three-way branch as ShouldResolveValues. The item here, though, is the
        /// metaKey that holds the WAM property, and there is no metaProperty shortcut.
        /// </summary>
        private static bool ShouldDeleteValues(SyncContext txn, SyncItem child)
        {
            OperatingSystemInfo from = SystemInfoCache2.GetOrLoadSystemInfo(txn, ToggleState.Source);
            OperatingSystemInfo to = SystemInfoCache2.GetOrLoadSystemInfo(txn, ToggleState.Destination);
            bool fromIsLegacy = IisVersionChecks.CheckIis5OrOlder(from);
            bool toIsLegacy = IisVersionChecks.CheckIis5OrOlder(to);

            if (fromIsLegacy && toIsLegacy)
            {
                return true;
            }

            if (fromIsLegacy || toIsLegacy)
            {
                return ShouldDeleteValuesAcrossVersions(child);
            }
            return ShouldDeleteValuesOnSameVersion(child);
        }

        private static bool ShouldDeleteValuesAcrossVersions(SyncItem child)
        {
            return !(child.Name.Equals("metaKey") && child.KeyAttribute.GetValue<string>().Equals("/LM/W3SVC", StringComparison.OrdinalIgnoreCase));
        }

        private static bool ShouldDeleteValuesOnSameVersion(SyncItem child)
        {
            if (child.Name.Equals("metaKey"))
            {
                return IsIdentityCompatible(child);
            }
            return true;
        }

        /// <summary>
        /// Decides by the key's ProviderPath. Under /LM/W3SVC/APPPOOLS in any case, which includes
        /// each pool's own key, the AppPoolIdentityType child property is parsed by enum name and
        /// only SpecificUser passes; a pool without that property passes. At exactly /LM/W3SVC the
        /// attribute is read from the key itself, and any type other than SpecificUser fails. Every
        /// other key passes.
        /// </summary>
        private static bool IsIdentityCompatible(SyncItem metaKey)
        {
            if (metaKey.ProviderPath.StartsWith("/LM/W3SVC/APPPOOLS", StringComparison.OrdinalIgnoreCase))
            {
                SyncItem identityItem = AppPoolNameResolver.FindChild(metaKey, "metaProperty", "AppPoolIdentityType");
                if (identityItem == null)
                {
                    return true;
                }

                SyncAttribute identity = new SyncAttribute(identityItem);
                // Enum.Parse throws ArgumentException for text that names no member, so a
                // malformed stored value makes the whole call throw rather than return false.
                AppPoolIdentityType identityType = (AppPoolIdentityType)Enum.Parse(typeof(AppPoolIdentityType), identity.Value.ToString());
                return identityType == AppPoolIdentityType.SpecificUser;
            }

            ConfigAttribute identityAttribute;
            if (metaKey.ProviderPath.Equals("/LM/W3SVC", StringComparison.OrdinalIgnoreCase)
                && metaKey.Attributes.TryGetValue("AppPoolIdentityType", out identityAttribute)
                && (AppPoolIdentityType)Enum.Parse(typeof(AppPoolIdentityType), identityAttribute.GetValue<string>()) != AppPoolIdentityType.SpecificUser)
            {
                return false;
            }
            return true;
        }

        public override string ProviderName
        {
            get { return "AppPoolIdentity"; }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameRuleAppPoolIdentity; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionRuleAppPoolIdentity; }
        }
    }
}
