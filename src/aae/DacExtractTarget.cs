namespace aae
{
    /// <summary>
    /// What a DacFx extract writes: Default is the library's own default options.
    /// </summary>
    internal enum DacExtractTarget
    {
        Default,
    }
}
