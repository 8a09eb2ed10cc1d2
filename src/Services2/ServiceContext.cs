/*
 * Holds a file checker and a file system handler, both created as local implementations in the
 * constructor; their setters are private, so they stay fixed afterward.
 */
using Files;
using FileSystem3;
using LocalFileSystem;
using rj;
using IO.DirectoryQuery;
using Services.DeployContext;

namespace Services2
{
    internal class ServiceContext : ServiceBase
    {
        public ServiceContext()
        {
            SourceProvider = new LocalFileChecker();
            FileSystem = new FileSystemAdapter();
        }

        public IFileChecker SourceProvider { get; private set; }

        public Handler FileSystem { get; private set; }
    }
}
