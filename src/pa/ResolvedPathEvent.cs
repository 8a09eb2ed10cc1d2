using System.Diagnostics;
using an;
using Deployment.Resources;
using Sequences;
using Tracing3;

namespace pa
{
    /// <summary>
    /// Traced when a parameter entry applies to an object: the parameter's name, the entry's
    /// place among its entries and the object's path.
    /// </summary>
    internal class ResolvedPathEvent : TraceEvent
    {
        private readonly SequenceKind _kind;
        private readonly string _eventName;
        private readonly int _position;
        private readonly string _resolvedPath;

        internal ResolvedPathEvent(string eventName, int position, string resolvedPath)
            : this(SequenceKind.Parameterization, TraceLevel.Verbose, eventName, position, resolvedPath)
        {
        }

        /// <summary>
        /// For the messages derived from this one, which report a problem met while applying the
        /// entry, so they are warnings.
        /// </summary>
        protected ResolvedPathEvent(SequenceKind kind, string eventName, int position, string resolvedPath)
            : this(kind, TraceLevel.Warning, eventName, position, resolvedPath)
        {
        }

        private ResolvedPathEvent(SequenceKind kind, TraceLevel level, string eventName, int position, string resolvedPath)
            : base(level)
        {
            _kind = kind;
            _eventName = eventName;
            _position = position;
            _resolvedPath = resolvedPath;
        }

        protected string EventName
        {
            get { return _eventName; }
        }

        protected int Position
        {
            get { return _position; }
        }

        protected string ResolvedPath
        {
            get { return _resolvedPath; }
        }

        public override string Message
        {
            get { return StringFormatter.Format(StringResources.ParameterEntryAppliedToObject, new object[] { _eventName, _position, _resolvedPath }); }
        }

        protected override void CollectEventData()
        {
            AddEventData("type", _kind.ToString());
            AddEventData("parameterName", _eventName);
            AddEventData("parameterEntry", _position);
            AddEventData("absolutePath", _resolvedPath);
        }
    }
}
