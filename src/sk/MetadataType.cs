namespace sk
{
    /// <summary>
    /// The data type of a metabase property, as its dt number in the metabase's XML form.
    /// </summary>
    internal enum MetadataType : uint
    {
        DWord = 1,
        String = 2,
        Binary = 3,
        ExpandString = 4,
        MultiString = 5
    }
}
