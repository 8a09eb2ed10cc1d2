/*
 * A sync rule, always enabled, that adjusts the difference score of attribute comparisons.
 * CompareAttribute passes any score through unchanged except in one case: when the destination
 * item is named "filePath" and the compared attribute is "lastWriteTime", both times are converted
 * to DOS date-times and, if those are equal, the attributes are reported as matching with a score
 * of 0.
 */
using System;
using App.Util.Dates;
using TargetAttributes;
using Deployment.Resources;
using FileTimes;
using fy;
using kc;
using ml;
using SyncEngine;

namespace Sync
{
    [EnumTarget]
    internal class GeneralSyncProvider : SyncRule
    {
        public override bool IsEnabled
        {
            get
            {
                return true;
            }
        }

        public override int CompareAttribute(SyncContext context, SyncItem destItem, ConfigAttribute srcParam, SyncItem srcItem, ConfigAttribute destParam, int score)
        {
            // A score of 0 is returned at once without reading either attribute.
            if (score == 0)
            {
                return 0;
            }
            
            if (destItem.Name.Equals("filePath", StringComparison.Ordinal) &&
                srcParam.Name.Equals("lastWriteTime", StringComparison.Ordinal))
            {
                DateTime dstLastModifiedTime = destParam.GetValue<DateTime>();
                DateTime srcLastModifiedTime = srcParam.GetValue<DateTime>();

                DosDateTime dstDosTime = FileTimeConverter.ToDosDateTime(dstLastModifiedTime);
                DosDateTime srcDosTime = FileTimeConverter.ToDosDateTime(srcLastModifiedTime);

                // The DOS format stores seconds in two-second steps, so times that differ by less
                // than that can convert to the same value and count as equal.
                if (dstDosTime.Equals(srcDosTime))
                {
                    return 0;
                }
            }
            return score;
        }

        /// <summary>
        /// Gets a unique string to identify the provider
        /// </summary>
        public override string ProviderName
        {
            get
            {
                return "SyncGeneral";
            }
        }

        public override string DisplayName
        {
            get
            {
                return StringResources.FriendlyNameRuleSyncGeneral;
            }
        }

        public override string Description2
        {
            get
            {
                return StringResources.DescriptionRuleSyncGeneral;
            }
        }
    }
}
