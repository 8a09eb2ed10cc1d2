/*
 * Verbose trace event reporting that a rule replaced a source item. The message is built each time
 * it is read, from the source's name and provider path, the differences between source and
 * destination, and the rule's name.
 */
namespace App.Rules.Events
{
    class RuleTraceEvent : Tracing3.TraceEvent
    {
        fy.SyncItem sourceEntry;
        fy.SyncItem destinationEntry;
        WebDeployment.HandlerProvider rule;
        bool sizeOnly;
        internal RuleTraceEvent(WebDeployment.HandlerProvider rule, fy.SyncItem sourceEntry, fy.SyncItem destinationEntry, bool sizeOnly)
            : base(System.Diagnostics.TraceLevel.Verbose)
        {
            this.rule = rule;
            this.sourceEntry = sourceEntry;
            this.destinationEntry = destinationEntry;
            this.sizeOnly = sizeOnly;
        }

        #region IRichTraceEvent members

        public override string Message
        {
            get
            {
                string sind = sourceEntry.ProviderPath;
                string dind = SyncErrors.ProviderDifferenceException.BuildDifferenceDetails(sourceEntry, destinationEntry, false, sizeOnly);
                return an.StringFormatter.Format(Deployment.Resources.StringResources.RuleReplaceSource, sourceEntry.Name, sind, dind, rule.ProviderName);
            }
        }

        protected override void CollectEventData()
        {
            // Only the rule's provider name is added as structured data; the items appear only in
            // Message.
            AddEventData("rule", rule.ProviderName);
        }
        #endregion
    }
}
