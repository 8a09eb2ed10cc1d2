namespace Model.Choices
{
    /// <summary>
    /// Level of tracing requested.
    /// </summary>
    public enum ResourceType
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
        /// <summary>
        /// Maximum is int.MaxValue, above every named level.
        /// </summary>
        Maximum = 2147483647
    }
}
