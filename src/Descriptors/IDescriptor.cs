/*
 * Exposes a read-only IVirtualDirectoryProvider target and a settable label.
 */
using Virtuals;

namespace Descriptors
{
    interface IDescriptor
    {
        IVirtualDirectoryProvider Target { get; }

        string Label { get; set; }
    }
}
