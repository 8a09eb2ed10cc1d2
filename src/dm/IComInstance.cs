namespace dm
{
    /// <summary>
    /// An instance an instance factory of the configuration system creates.
    /// </summary>
    internal interface IComInstance
    {
    }
}
