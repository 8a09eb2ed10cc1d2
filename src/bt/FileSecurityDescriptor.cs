using System.Security.AccessControl;

namespace bt
{
    /// <summary>
    /// The security descriptor of one file, for the sections asked for. The path is the file's
    /// normalized long path.
    /// </summary>
    internal sealed class FileSecurityDescriptor
    {
        private readonly string _path;
        private readonly AccessControlSections _sections;

        public FileSecurityDescriptor(string path, AccessControlSections includeSections)
        {
            _path = path;
            _sections = includeSections;
        }
    }
}
