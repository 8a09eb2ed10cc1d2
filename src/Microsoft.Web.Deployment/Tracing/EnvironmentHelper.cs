namespace Microsoft.Web.Deployment.Tracing
{
    /// <summary>
    /// Holds the server kind for the life of the process. It starts as IIS until a host sets it.
    /// </summary>
    internal static class EnvironmentHelper
    {
        internal static ServerKind Kind { get; set; } = ServerKind.IIS;
    }
}
