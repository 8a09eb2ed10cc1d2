/*
 * Base for trace events that carry an event name and a source sequence kind. The two-argument
 * constructor sets the level to Verbose. CollectEventData adds only the name, so Source is exposed
 * as a property but not included in the event data.
 */
using System.Diagnostics;
using Sequences;
using Tracing3;

namespace App.Tracing2
{
    internal abstract class TraceEventBase : TraceEvent
    {
        private string _eventName;
        private SequenceKind _source;

        internal TraceEventBase(SequenceKind source, string eventName) : this(TraceLevel.Verbose, source, eventName)
        {
        }

        internal TraceEventBase(TraceLevel level, SequenceKind source, string eventName) : base(level)
        {
            _eventName = eventName;
            _source = source;
        }

        public string EventName
        {
            get { return _eventName; }
        }

        public SequenceKind Source
        {
            get { return _source; }
        }

        protected override void CollectEventData()
        {
            AddEventData("name", EventName);
        }
    }
}
