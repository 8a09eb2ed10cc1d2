namespace zf
{
    /// <summary>
    /// The kind of program the engine runs in, told by the process's file name.
    /// </summary>
    internal enum AppTypeCategory
    {
        Unknown,
        DorvoDex,
        ServiceEngine,
        DevEnv,
    }
}
