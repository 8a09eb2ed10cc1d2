/*
 * An interface that requires only a read-only DisplayName string from implementers.
 */
namespace Model.NamedItem
{
    internal interface IParameterSerializable
    {
        string DisplayName { get; }
    }
}
