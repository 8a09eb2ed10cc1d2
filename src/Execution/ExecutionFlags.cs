/*
 * Unsigned values where Name shares OptionOne's bit and LastSet shares OptionFour's.
 */
namespace Execution
{
    enum ExecutionFlags : uint
    {
        OptionOne = 0x00000001,
        OptionTwo = 0x00000002,
        OptionFour = 0x00000004,
        OptionEight = 0x00000008,
        Name = 0x00000001,
        LastSet = 0x00000004,
    }
}
