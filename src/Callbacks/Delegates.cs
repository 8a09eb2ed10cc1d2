namespace Callbacks
{
    /// <summary>
    /// Delegate used to check whether the current work should stop.
    /// </summary>
    public delegate bool CancelCheck();
}
