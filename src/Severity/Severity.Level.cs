/*
 * Seven levels, 0 through 6; Low is the default.
 */
namespace Severity {
    internal enum Level : int {
        Low = 0,
        Medium = 1,
        High = 2,
        Unknown = 3,
        Physical = 4,
        Read = 5,
        Write = 6,
    }
}
