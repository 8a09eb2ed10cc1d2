/*
 * Reports, at Verbose level, that a rule decided whether one attribute of a destination object
 * equals its source counterpart; the message names the rule's provider, the attribute, the
 * destination path and the outcome.
 */
using System.Diagnostics;

namespace abm
{
    /// <summary>
    /// Traced when a rule changes how an attribute of two objects compares.
    /// </summary>
    internal class AttributeComparisonEvent : Tracing3.TraceEvent
    {
        private readonly WebDeployment.HandlerProvider _rule;
        private readonly fy.SyncItem _destination;
        private readonly ml.ConfigAttribute _attribute;
        private readonly bool _equal;

        internal AttributeComparisonEvent(WebDeployment.HandlerProvider rule, fy.SyncItem destination, fy.SyncItem source, ml.ConfigAttribute attribute, bool equal)
            : base(TraceLevel.Verbose)
        {
            _rule = rule;
            _destination = destination;
            _attribute = attribute;
            _equal = equal;
        }

        public override string Message
        {
            // Placeholders take, in order, the rule's provider name, the attribute's name, the
            // destination's path and the equality result, which formats as True or False.
            get { return an.StringFormatter.Format(Deployment.Resources.StringResources.RuleOverrideEquals, _rule.ProviderName, _attribute.Name, _destination.ProviderPath, _equal); }
        }
    }
}
