/*
 * Declares an always-enabled sync rule named IgnoreFileLastWriteTime that can turn a difference
 * found by earlier comparison into equality. It changes only one case: a forced sync where a
 * filePath element differs only in its lastWriteTime attribute. Every other result passes through
 * unchanged.
 */
using System;

namespace FileTimeRules
{
    [TargetAttributes.EnumTarget]
    internal class FileLastWriteTimeRule : kc.SyncRule
    {
        public override bool IsEnabled
        {
            get
            {
                return true;
            }
        }

        public override int CompareAttribute(SyncEngine.SyncContext context, fy.SyncItem oldElement, ml.ConfigAttribute oldAttribute,
            fy.SyncItem newElement, ml.ConfigAttribute newAttribute, int baseResult)
        {
            // An already-equal result stays equal without further checks.
            if (0 == baseResult)
            {
                return 0;
            }
            else if (context.IsForced && 
                oldElement.Name.Equals("filePath", StringComparison.Ordinal) && 
                oldAttribute.Name.Equals("lastWriteTime", StringComparison.Ordinal))
            {
                // Returning 0 makes a forced sync treat a different last-write time as equal, so
                // it does not mark the file as changed on this attribute.
                return 0;
            }

            return baseResult;
        }

        public override double Priority
        {
            get
            {
                // Fixed ordering weight for this rule among the other sync rules.
                return 0.6;
            }
        }

        public override string ProviderName
        {
            get
            {
                return "IgnoreFileLastWriteTime";
            }
        }

        public override string DisplayName
        {
            get
            {
                return Deployment.Resources.StringResources.FriendlyNameRuleIgnoreFileLastWriteTime;
            }
        }

        public override string Description2
        {
            get
            {
                return Deployment.Resources.StringResources.DescriptionRuleIgnoreFileLastWriteTime;
            }
        }
    }
}
