using Sequences;

namespace gq
{
    /// <summary>
    /// One step of an ordered children sync: a destination item deleted, a source item added, or
    /// the pair updated.
    /// </summary>
    internal class SyncChange
    {
        private readonly SequenceKind _kind;
        private readonly fy.SyncItem _destination;
        private readonly fy.SyncItem _source;

        internal SyncChange(SequenceKind kind, fy.SyncItem destination, fy.SyncItem source)
        {
            _kind = kind;
            _destination = destination;
            _source = source;
        }

        internal SequenceKind Kind
        {
            get { return _kind; }
        }

        internal fy.SyncItem Destination
        {
            get { return _destination; }
        }

        internal fy.SyncItem Source
        {
            get { return _source; }
        }
    }
}
