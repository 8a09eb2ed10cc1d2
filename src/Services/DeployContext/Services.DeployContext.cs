/*
 * An interface that exposes a file checker and a file-system Handler, both read-only.
 */
using Files;
using IO.DirectoryQuery;

namespace Services.DeployContext
{
    interface ServiceBase
    {
        IFileChecker SourceProvider { get; }
        Handler FileSystem { get; }
    }
}
