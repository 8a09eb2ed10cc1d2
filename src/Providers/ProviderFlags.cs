using System;

namespace Providers
{
    /// <summary>
    /// Flags with one bit per value; None is zero.
    /// </summary>
    [Flags]
    public enum ProviderFlags
    {
        None = 0,
        BitOne = 1,
        BitTwo = 2,
        BitFour = 4,
        BitEight = 8,
    }
}
