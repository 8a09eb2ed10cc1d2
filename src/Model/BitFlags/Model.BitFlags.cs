/*
 * A [Flags] enum with one member, Secondary, set to 2; zero has no name.
 */
using System;

namespace Model.BitFlags
{
    [Flags]
    internal enum IFusionContext
    {
        Secondary = 2
    }
}
