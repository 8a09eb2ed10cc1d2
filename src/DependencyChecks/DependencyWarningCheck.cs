/*
 * A trace-level rule registered as "DependencyCheckFailOnWarning". Its ShouldIFire accepts only
 * the Error and Warning levels, so Info and Verbose traces never make it fire.
 */
using System.Diagnostics;
using App.Rules;
using Deployment.Resources;
using TargetAttributes;

namespace DependencyChecks
{
    [EnumTarget]
    class DependencyWarningCheck : TraceLevelRule
    {
        public DependencyWarningCheck()
            : base(false, 
                "DependencyCheckFailOnWarning", 
                StringResources.FriendlyNameDependencyCheckFailOnWarning, 
                StringResources.DescriptionDependencyCheckFailOnWarning)
        {
        }

        protected override bool ShouldIFire(TraceLevel level)
        {
            return level == TraceLevel.Error || level == TraceLevel.Warning;
        }
        
    }
}
