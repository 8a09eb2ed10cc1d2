/*
 * An interface with a single read-write IsEnabled flag.
 */
namespace ty
{
    interface IChangeTracked
    {
        bool IsEnabled { get; set; }
    }
}
