namespace ub
{
    /// <summary>
    /// What a queued result message asks of the results writer: write its text, or flush.
    /// </summary>
    internal enum ResultMessageKind
    {
        Write,
        Flush,
    }
}
