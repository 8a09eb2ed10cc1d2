namespace Phases2 {
    /// <summary>
    /// The values follow lifecycle order Started &lt; Running &lt; Finished, so comparisons rely on
    /// it.
    /// </summary>
    internal enum Phase : int {
        Started = 0,
        Running = 1,
        Finished = 2,
        /// <summary>
        /// An SSL binding of an address and port alone.
        /// </summary>
        IPOnly = 0,
        /// <summary>
        /// An SSL binding of a host name on an address and port.
        /// </summary>
        SNIPort = 1,
    }
}
