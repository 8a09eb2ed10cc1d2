/*
 * Three sources, 0 through 2; Local is the default.
 */
namespace Sources {
    internal enum Source : int {
        Local = 0,
        Remote = 1,
        Cached = 2,
    }
}
