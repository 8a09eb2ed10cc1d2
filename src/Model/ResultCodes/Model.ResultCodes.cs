/*
 * Three values numbered implicitly: Success 0, Warning 1, Failure 2.
 */
namespace Model.ResultCodes
{
    enum ScriptEngineKind
    {
        Success,
        Warning,
        Failure
    }
}
