/*
 * Declares a delegate type that receives one string and returns nothing.
 */
namespace Delegates.Messages
{
    delegate void MessageHandler(string message);
}
