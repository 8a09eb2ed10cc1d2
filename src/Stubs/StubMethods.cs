namespace Stubs
{
    /// <summary>
    /// Declares no members.
    /// </summary>
    class StubMethods
    {
    }
}
