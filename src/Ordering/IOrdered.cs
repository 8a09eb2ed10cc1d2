/*
 * Lets implementations report being greater than, or equal to, another.
 */
namespace Ordering
{
    interface IOrdered
    {
        bool IsGreaterThan(IOrdered other);
        bool IsEqual(IOrdered other);
    }
}
