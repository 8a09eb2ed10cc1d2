/*
 * Public enum of six run modes, 0 through 5; Default is 0.
 */
namespace Modes {
    public enum RunMode : int {
        Default = 0,
        Strict = 1,
        Lenient = 2,
        InProc = 3,
        Remote = 4,
        Local = 5,
    }
}
