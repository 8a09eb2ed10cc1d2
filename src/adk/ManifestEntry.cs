namespace adk
{
    /// <summary>
    /// One entry of a manifest: a provider's name and its path.
    /// </summary>
    internal class ManifestEntry
    {
        internal ManifestEntry(string kind, string path)
        {
            Kind = kind;
            Path = path;
        }

        internal string Kind { get; private set; }

        internal string Path { get; private set; }
    }
}
