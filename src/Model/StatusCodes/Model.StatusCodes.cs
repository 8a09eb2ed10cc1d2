/*
 * Component status values 0 to 5, with Pending as the default zero.
 */
namespace Model.StatusCodes
{
    internal enum ComponentStatus
    {
        Pending = 0,
        Running = 1,
        Succeeded = 2,
        Failed = 3,
        Cancelled = 4,
        Skipped = 5
    }
}
