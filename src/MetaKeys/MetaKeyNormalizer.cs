/*
 * A sync rule that is always enabled and acts only on app-root metabase properties, which are
 * metaProperty items whose propertyId is 2103. When comparing, it treats a differing app-root
 * value as equal if the value matches the parent's provider path. When such a property is added or
 * updated, it replaces the value with the upper-cased provider path of the owning metaKey. Every
 * other item passes through unchanged.
 */
namespace MetaKeys
{
    using System;
    using Deployment.Resources;
    using SyncEngine;

    [TargetAttributes.EnumTarget]
    internal class MetaKeyNormalizer : kc.SyncRule
    {
        public override bool IsEnabled
        {
            get
            {
                return true;
            }
        }

        public override string ProviderName
        {
            get
            {
                return "AppRootNormalize";
            }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameRuleAppRoot; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionRuleAppRoot; }
        }

        public override int CompareAttribute(SyncContext context, fy.SyncItem source, ml.ConfigAttribute attributeData, fy.SyncItem dest, ml.ConfigAttribute destAttributeData, int chainedAttributeCompareResult)
        {
            // Values that already compare equal stay equal, and no further checks are made.
            if (chainedAttributeCompareResult == 0)
            {
                return 0;
            }

            if (!IsLMWebSiteProperty(source))
            {
                return chainedAttributeCompareResult;
            }

            // Applies only to the "value" attribute, and only when neither side is exactly
            // "LM/W3SVC". With a parent, the values count as equal if the source value matches the
            // parent's path ignoring case. For example, a parent path "LM/W3SVC/1/ROOT" matches
            // the value "lm/w3svc/1/root". Without a parent, the difference is always ignored.
            if (attributeData.Name == "value" && destAttributeData.GetValue<string>() != "LM/W3SVC" && attributeData.GetValue<string>() != "LM/W3SVC")
            {
                if (source != null && source.Parent != null)
                {
                    if (source.Parent.ProviderPath.Equals(attributeData.GetValue<string>(), StringComparison.OrdinalIgnoreCase))
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }

            return chainedAttributeCompareResult;
        }

        /// <summary>
        /// This handles the case where we're adding a new object.
        /// </summary>
        public override void AddChild(SyncContext context, fy.SyncItem source, ref fy.SyncItem addChildParameters, ref bool passThrough)
        {
            // On add, source is the metaKey itself, so its own provider path becomes the value.
            if (IsLMWebSiteProperty(addChildParameters) && source != null && source.Name == "metaKey")
            {
                // Upper-casing makes the written value identical whatever the case of the source
                // path.
                string sourcePath = source.ProviderPath.ToUpperInvariant();
                addChildParameters = context.WithAttribute(addChildParameters, new nb.AttributeData("value", sourcePath));
            }
        }

        /// <summary>
        /// This handles the case where we're just updating an existing object.
        /// </summary>
        public override void Update(SyncContext context, fy.SyncItem source, ref fy.SyncItem updateParameters, ref bool passThrough)
        {
            if (IsLMWebSiteProperty(updateParameters) && source != null && source.Parent != null && source.Parent.Name == "metaKey")
            {
                // On update, source is the property, so its parent metaKey supplies the path.
                string sourcePath = source.Parent.ProviderPath.ToUpperInvariant();
                updateParameters = context.WithAttribute(updateParameters, new nb.AttributeData("value", sourcePath));
            }
        }

        private static bool IsLMWebSiteProperty(fy.SyncItem o)
        {
            ml.ConfigAttribute data;
            if (o.Name == "metaProperty" && o.Attributes.TryGetValue("propertyId", out data) && data.GetValue<string>() == "2103" /* MD_APP_ROOT */)
            {
                return true;
            }

            return false;
        }
    }
}
