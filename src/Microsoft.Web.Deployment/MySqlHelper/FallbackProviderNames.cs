namespace Microsoft.Web.Deployment.MySqlHelper
{
    /// <summary>
    /// The MySQL connector assemblies tried when neither the registry nor the registered
    /// factories name one.
    /// </summary>
    internal static class FallbackProviderNames
    {
        internal static readonly string[] AssemblyQualifiedNames = new string[] { "MySql.Data" };
    }
}
