namespace sf
{
    /// <summary>
    /// The object a piece of configuration metadata comes from, as the configuration system
    /// hands it out.
    /// </summary>
    internal interface IMetadataSource
    {
    }
}
