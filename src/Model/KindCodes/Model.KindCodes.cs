/*
 * Five value kinds numbered 0 to 4, with File as the default.
 */
namespace Model.KindCodes
{
    internal enum ValueKind
    {
        File = 0,
        Directory = 1,
        Link = 2,
        XPath = 3,
        Regex = 4
    }
}
