/*
 * Native error codes as a uint-backed enum. Every value is above int.MaxValue, so a signed int
 * base type could not hold them without unchecked casts.
 */
namespace Model.HResults
{
    internal enum NativeErrorCode : uint
    {
        Error01 = 0x80040154u,
        Error02 = 0x800700B7u,
        Error03 = 0x80070020u,
        Error04 = 0x80070002u,
        Error05 = 0x8007052Eu,
        Error06 = 0x80070585u,
        Error07 = 0x80070003u,
        Error08 = 0x800706BAu,
        Error09 = 0x8007000Du,
        Error10 = 0x8007000Bu,
        Error11 = 0x8007007Au,
        Error12 = 0x80070490u,
        Error13 = 0x80070070u,
        Error14 = 0x80070091u,
    }
}
