/*
 * Nine depth values, 0 through 8; Zero is the default.
 */
namespace Levels2 {
    internal enum Depth : int {
        Zero = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Sync = 4,
        Probe = 5,
        Session = 6,
        GetPackage = 7,
        Background = 8,
    }
}
