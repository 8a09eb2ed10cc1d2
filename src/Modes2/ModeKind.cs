/*
 * Three plain enumeration values, zero through two, without the Flags attribute.
 */
namespace Modes2
{
    enum ModeKind
    {
        ValueZero = 0,
        ValueOne = 1,
        ValueTwo = 2,
    }
}
