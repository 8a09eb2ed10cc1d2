using Microsoft.Web.Deployment.CrossPlatformRuleHandler;

namespace CrossPlatformRules
{
    internal partial class CrossPlatformRuleProvider
    {
        /// <summary>
        /// The sync's source and destination as the rule sees them, made on the rule's first call
        /// that needs it (PrepareContextForProcessing).
        /// </summary>
        private CrossPlatformContext crossPlatformContext;
    }
}
