/*
 * Option1 to Option10 are single bits from 1 to 512, and All is -1, which has every bit set.
 */
namespace Model.Options
{
    internal enum LogLevel
    {
        None = 0,
        Option1 = 1,
        Option2 = 2,
        Option3 = 4,
        Option4 = 8,
        Option5 = 16,
        Option6 = 32,
        Option7 = 64,
        Option8 = 128,
        Option9 = 256,
        Option10 = 512,
        All = -1
    }
}
