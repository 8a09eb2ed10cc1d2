using System.Diagnostics;
using an;
using Deployment.Resources;
using Tracing3;

namespace adf
{
    /// <summary>
    /// Traced after a sync for each parameter entry that applied to no object: the parameter's
    /// name and the entry's place among its entries.
    /// </summary>
    internal class UnresolvedPathEvent : TraceEvent
    {
        private readonly string _eventName;
        private readonly int _position;

        internal UnresolvedPathEvent(string eventName, int position)
            : base(TraceLevel.Warning)
        {
            _eventName = eventName;
            _position = position;
        }

        public override string Message
        {
            get { return StringFormatter.Format(StringResources.ParameterEntryNotApplicableAnywhere, new object[] { _eventName, _position }); }
        }

        protected override void CollectEventData()
        {
            AddEventData("parameterName", _eventName);
            AddEventData("parameterEntry", _position);
        }
    }
}
