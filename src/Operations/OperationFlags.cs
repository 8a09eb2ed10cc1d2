using System;

namespace Operations
{
    /// <summary>
    /// Flags; None is zero, so test bits with a mask rather than by equality.
    /// </summary>
    [Flags]
    enum OperationFlags
    {
        None = 0x00,
        Primary = 0x01,
        Secondary = 0x02,
    }
}
