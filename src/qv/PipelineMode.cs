namespace qv
{
    /// <summary>
    /// An application pool's managedPipelineMode.
    /// </summary>
    internal enum PipelineMode
    {
        Integrated,
        Classic,
    }
}
