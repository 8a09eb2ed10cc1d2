namespace up
{
    /// <summary>
    /// The options a link extension receives when it names the providers linked to an object
    /// (SyncProviders.SyncProviderBase.GetChildProviders). No extension reads any yet.
    /// </summary>
    public class ProviderOptions
    {
    }
}
