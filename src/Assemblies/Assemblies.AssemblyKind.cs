/*
 * Eleven values from 0 to 10: four numbered kinds, then comparison and conflict outcomes.
 */
namespace Assemblies {
    internal enum AssemblyKind : int {
        Kind0 = 0,
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3,
        Same = 4,
        Before = 5,
        After = 6,
        Incomparable = 7,
        Ignore = 8,
        Different = 9,
        Conflicting = 10,
    }
}
