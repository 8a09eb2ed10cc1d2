using System.Diagnostics;

namespace kn
{
    /// <summary>
    /// Traced when a rule stops a change (an add, update or delete) of an object.
    /// </summary>
    internal class ChangeRecord : Tracing3.TraceEvent
    {
        private readonly WebDeployment.HandlerProvider _rule;
        private readonly Sequences.SequenceKind _kind;
        private readonly fy.SyncItem _item;

        internal ChangeRecord(WebDeployment.HandlerProvider rule, Sequences.SequenceKind kind, fy.SyncItem item)
            : base(TraceLevel.Verbose)
        {
            _rule = rule;
            _kind = kind;
            _item = item;
        }

        public override string Message
        {
            get { return an.StringFormatter.Format(Deployment.Resources.StringResources.RuleSkip, _rule.ProviderName, _kind, _item.Name, _item.ProviderPath); }
        }
    }
}
