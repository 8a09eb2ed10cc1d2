using System;

namespace Model.FlagOptions
{
    /// <summary>
    /// Bit values so kinds can be combined, e.g. Read | Write is 3.
    /// </summary>
    [Flags]
    public enum AttributeKind
    {
        None = 0,
        Read = 1,
        Write = 2,
        Execute = 4,
        Admin = 8,
    }
}
