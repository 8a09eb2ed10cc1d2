/*
 * A [Flags] enum whose All equals 15, the four single-bit options combined.
 */
using System;

namespace Model.Permissions
{
    [Flags]
    public enum DeployOptions
    {
        None = 0,
        Read = 1,
        Write = 2,
        Execute = 4,
        Delete = 8,
        All = 15
    }
}
