/*
 * Presents an ApplicationVirtualDirectory as an IVirtualDirectory: the source path is its
 * application name, the target path its physical path, and the display path its virtual path.
 */
using Microsoft.Web.Hosting;
using Model.PathInfo;

namespace VirtualDirectories
{
    internal class VirtualDirectoryAdapter : IVirtualDirectory
    {
        private ApplicationVirtualDirectory _vDir;

        public VirtualDirectoryAdapter(ApplicationVirtualDirectory vDir)
        {
            _vDir = vDir;
        }

        public string SourcePath
        {
            get { return _vDir.ApplicationName; }
        }

        public string TargetPath
        {
            get { return _vDir.PhysicalPath; }
            // Setting the target path writes straight through to the wrapped directory's
            // PhysicalPath.
            set { _vDir.PhysicalPath = value; }
        }

        public string DisplayPath
        {
            get { return _vDir.VirtualPath; }
        }
    }
}
