namespace zs
{
    /// <summary>
    /// The kinds of resource a discovery document (discovery.xml) lists.
    /// </summary>
    public enum ResourceType
    {
        Dir,
        File,
        PackageFile
    }
}
