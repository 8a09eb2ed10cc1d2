using System;

namespace Attributes
{
    /// <summary>
    /// Flags; bits 0x0001, 0x0004 and 0x0010 are not defined.
    /// </summary>
    [Flags]
    enum ResourceFlags
    {
        None = 0x0000,
        Bit1 = 0x0002,
        Bit3 = 0x0008,
        Bit5 = 0x0020,
        Bit6 = 0x0040,
        Bit7 = 0x0080,
        Bit8 = 0x0100,
        Bit9 = 0x0200,
        Bit10 = 0x0400,
        Bit11 = 0x0800,
        Bit12 = 0x1000,
        Bit13 = 0x2000,
        Bit14 = 0x4000,
    }
}
