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

        // The kinds of a parameter's validation (parameters.xml parameterValidation/@kind);
        // AllowEmpty combines with any of them and lets an empty value pass.

        Boolean = 16,
        Enumeration = 32,
        Regex = 64,
        AllowEmpty = 128,
    }
}
