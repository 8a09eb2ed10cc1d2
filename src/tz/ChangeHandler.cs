namespace tz
{
    /// <summary>
    /// Parameterless callback raised when watched settings change.
    /// </summary>
    delegate void ChangeHandler();
}
