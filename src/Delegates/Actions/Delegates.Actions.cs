/*
 * Declares a delegate type that takes no arguments and returns nothing.
 */
namespace Delegates.Actions
{
    delegate void ChangeHandler();
}
