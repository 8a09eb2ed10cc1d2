/*
 * Six public enumeration values numbered zero through five in order.
 */
namespace Progress
{
    public enum ProgressState
    {
        ValueZero = 0,
        ValueOne = 1,
        ValueTwo = 2,
        ValueThree = 3,
        ValueFour = 4,
        ValueFive = 5
    }
}
