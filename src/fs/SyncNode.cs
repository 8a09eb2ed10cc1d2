using Attributes;

namespace fs
{
    /// <summary>
    /// An object whose header the package stream writer has written: its number in the stream,
    /// the header's flags and the item, whose children and content follow.
    /// </summary>
    internal class SyncNode
    {
        public SyncNode(int number, ResourceFlags flags, fy.SyncItem item)
        {
            Number = number;
            Flags = flags;
            Item = item;
        }

        public int Number { get; private set; }

        public ResourceFlags Flags { get; private set; }

        public fy.SyncItem Item { get; private set; }
    }
}
