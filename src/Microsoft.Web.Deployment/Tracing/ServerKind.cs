namespace Microsoft.Web.Deployment.Tracing
{
    /// <summary>
    /// The kind of server the process runs in; decides where forwarded trace events go.
    /// </summary>
    internal enum ServerKind
    {
        IIS,

        WAS,

        AzureWebsite,
    }
}
