using fy;

namespace ze
{
    /// <summary>
    /// A content root of the destination that the sync found empty; it stays pending until the
    /// sync is over, when the pending ones are recorded in the object index by their number.
    /// </summary>
    internal class ContentRootEmptyMessage
    {
        private static int _lastId;
        private readonly int _id;
        private readonly string _relativePath;

        internal ContentRootEmptyMessage(SyncItem source, SyncItem destination)
            : this(System.Threading.Interlocked.Increment(ref _lastId))
        {
            _relativePath = destination.Path ?? string.Empty;
        }

        internal ContentRootEmptyMessage(int id)
        {
            _id = id;
            _relativePath = string.Empty;
        }

        internal int Id
        {
            get { return _id; }
        }

        internal string RelativePath
        {
            get { return _relativePath; }
        }

        internal bool IsPending
        {
            get { return true; }
        }
    }
}
