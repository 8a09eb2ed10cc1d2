/*
 * A [Flags] enum of single bits from 1 to 262144. None, Default and Normal all equal 0, so
 * ToString on zero may show any of those names, and HasFlag with any of them is always true.
 */
using System;

namespace pe
{
    [Flags]
    public enum AttributeKind
    {
        None = 0,
        Read = 1,
        Write = 2,
        Execute = 4,
        Admin = 8,
        Default = 0,
        Normal = 0,
        Key = 16,
        Hidden = 32,
        Path = 64,
        Encrypted = 128,
        Required = 256,
        String = 512,
        IfPresent = 1024,
        DoNotDelete = 2048,
        ChildOwned = 4096,
        FileOrDirectory = 8192,
        Internal = 16384,
        Property = 32768,
        Setting = 65536,
        WildCardPath = 131072,
        WildCardValue = 262144,
    }
}
