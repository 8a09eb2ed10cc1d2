/*
 * Drops from a sync any source item whose Succeeded is false, tracing a SourceSkipIssue for it on
 * the destination context; items already excluded are neither traced nor changed. The rule name
 * doubles as provider name, display name and description.
 */
using SyncEngine;
using TargetAttributes;
using fy;
using kc;
using yz;

namespace SourceSkipRules {
    [EnumTarget]
    internal class SkipInvalidSourceRule : SyncRule {
        public const string RuleName = "SkipInvalidSource";

        public override bool IsEnabled {
            get {
                return true;
            }
        }

        public override string ProviderName {
            get {
                return RuleName;
            }
        }

        public override string DisplayName {
            get {
                return ProviderName;
            }
        }

        public override string Description2 {
            get {
                return ProviderName;
            }
        }

        public override void SyncSource(SyncContext context, SyncItem source, ref bool include) {
            if (include && !source.Succeeded) {
                context.DestinationObject.Context.Trace(new SourceSkipIssue(source));
                include = false;
            }
        }
    }
}
