using Files;
using FileSystem3;
using LocalFileSystem;
using rj;
using uw;

namespace Services2
{
    internal class ServiceContext : ServiceBase
    {
        /// <summary>
        /// Both members are set once here; their private setters keep them fixed afterwards.
        /// </summary>
        public ServiceContext()
        {
            Store = new LocalFileChecker();
            Handler = new FileSystemAdapter();
        }

        public IFileChecker Store { get; private set; }

        public Handler Handler { get; private set; }
    }
}
