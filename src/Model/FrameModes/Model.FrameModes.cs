/*
 * A two-value enum with Off at zero, so default values read as Off.
 */
namespace Model.FrameModes
{
    internal enum AssemblyNameFlags
    {
        Off = 0,
        On = 1
    }
}
