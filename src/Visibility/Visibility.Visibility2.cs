/*
 * Nine public values, 0 through 8; Hidden is the default.
 */
namespace Visibility {
    public enum Visibility2 : int {
        Hidden = 0,
        Visible = 1,
        Partial = 2,
        InProc = 3,
        Antares = 4,
        DmAppPool = 5,
        Public = 6,
        Primary = 7,
        Secondary = 8,
    }
}
