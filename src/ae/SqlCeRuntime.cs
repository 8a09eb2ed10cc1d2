namespace ae
{
    /// <summary>
    /// The SQL CE engine an embedded database needs.
    /// </summary>
    internal static class SqlCeRuntime
    {
        /// <summary>
        /// Makes sure the engine is there: here its stand-in, Stubs.StubMethods, is part of the
        /// program, and only its SQLite provider must load.
        /// </summary>
        internal static void EnsureLoaded()
        {
            Stubs.StubMethods.OpenConnection("Data Source=:memory:").Dispose();
        }
    }
}
