/*
 * A two-value enum with Inactive as the zero default and Active as 1.
 */
namespace Model.SwitchCodes
{
    internal enum SwitchMode
    {
        Inactive = 0,
        Active = 1,
    }
}
