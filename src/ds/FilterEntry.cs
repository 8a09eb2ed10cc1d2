namespace ds
{
    /// <summary>
    /// A rule a manifest hangs on a path (PathTree2.PathNode): an element of the manifest, named
    /// by its element name ("location" for a location element).
    /// </summary>
    internal interface FilterEntry
    {
        string Name { get; }
    }
}
