/*
 * Six public shapes numbered 0 through 5; Square is the default.
 */
namespace Shapes {
    public enum Shape : int {
        Square = 0,
        Round = 1,
        Oval = 2,
        Rectangle = 3,
        Default = 4,
        AppPool = 5,
    }
}
