/*
 * Unknown is zero, so an uninitialized field of this type reads as Unknown.
 */
namespace Model.ErrorCodes
{
    enum FileKind
    {
        Unknown = 0,
        Missing = 1,
        Invalid = 2
    }
}
