namespace vz
{
    /// <summary>
    /// The area a log message belongs to. Each area is a single bit, checked against the keyword
    /// mask; All has every bit set.
    /// </summary>
    internal enum LogLevel
    {
        Normal = 1,

        Verbose = 2,

        Error = 4,

        Warning = 8,

        Critical = 16,

        Trace = 32,

        Agent = 64,

        Serialization = 128,

        Connection = 256,

        CompatibilityAssumption = 512,

        Providers = 1024,

        All = -1,
    }
}
