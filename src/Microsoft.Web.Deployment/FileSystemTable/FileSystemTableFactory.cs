using System.Collections.Generic;

namespace Microsoft.Web.Deployment.FileSystemTable
{
    /// <summary>
    /// The folder tables of the change journal, one a volume, by volume key.
    /// </summary>
    internal static class FileSystemTableFactory
    {
        internal static readonly Dictionary<string, App.FileCache.FileSystemTableCache> fileSystemTableArray = new Dictionary<string, App.FileCache.FileSystemTableCache>();
    }
}
