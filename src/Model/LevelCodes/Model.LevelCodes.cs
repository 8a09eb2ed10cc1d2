/*
 * Four report levels numbered 0 to 3, so code can compare them numerically.
 */
namespace Model.LevelCodes
{
    internal enum ReportLevel
    {
        Trace = 0,
        Debug = 1,
        Info = 2,
        Warning = 3
    }
}
