/*
 * Five permission levels numbered 0 to 4, used as plain values rather than bit flags.
 */
namespace Model.PermissionLevels
{
    internal enum PermissionLevel
    {
        None = 0,
        Read = 1,
        Write = 2,
        Modify = 3,
        FullControl = 4
    }
}
