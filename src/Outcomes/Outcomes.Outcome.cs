/*
 * Three outcomes; Unknown is 0, so an unset Outcome reads as Unknown.
 */
namespace Outcomes {
    internal enum Outcome : int {
        Unknown = 0,
        Success = 1,
        Failure = 2,
    }
}
