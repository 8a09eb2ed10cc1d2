using Microsoft.Web.Hosting;
using ue;

namespace VirtualDirectories
{
    internal class VirtualDirectoryAdapter : IVirtualDirectory
    {
        private ApplicationVirtualDirectory _vDir;

        public VirtualDirectoryAdapter(ApplicationVirtualDirectory vDir)
        {
            _vDir = vDir;
        }

        public string ApplicationName
        {
            get { return _vDir.ApplicationName; }
        }

        public string PhysicalPath
        {
            get { return _vDir.PhysicalPath; }
            set { _vDir.PhysicalPath = value; }
        }

        public string VirtualPath
        {
            get { return _vDir.VirtualPath; }
        }
    }
}
