/*
 * Four scan modes numbered 0 to 3, with Default as the zero value.
 */
namespace Model.CountCodes
{
    internal enum ScanMode
    {
        Default = 0,
        Fast = 1,
        Full = 2,
        Custom = 3,
    }
}
