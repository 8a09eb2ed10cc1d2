using System.Diagnostics;

namespace yz
{
    /// <summary>
    /// Traced when a source object that is not valid is left out of the sync.
    /// </summary>
    internal class SourceSkipIssue : Tracing3.TraceEvent
    {
        private readonly fy.SyncItem _source;

        internal SourceSkipIssue(fy.SyncItem source)
            : base(TraceLevel.Warning)
        {
            _source = source;
        }

        public override string Message
        {
            get { return an.StringFormatter.Format(Deployment.Resources.StringResources.FileSkippedBecauseSourceWasInvalid, _source.ProviderPath); }
        }

        protected override void CollectEventData()
        {
            AddEventData("objectName", _source.Name);
            AddEventData("absolutePath", _source.ProviderPath);
        }
    }
}
