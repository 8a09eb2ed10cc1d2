/*
 * Bit flags for access rights that combine, so Read | Write gives 3.
 */
namespace Access2 {
    [System.FlagsAttribute]
    internal enum AccessFlags : int {
        None = 0,
        Read = 1,
        Write = 2,
        Execute = 4,
    }
}
