/*
 * Five lifecycle steps, 0 through 4; Idle is the default.
 */
namespace Steps2 {
    internal enum Step : int {
        Idle = 0,
        Starting = 1,
        Running = 2,
        Stopping = 3,
        Stopped = 4,
    }
}
