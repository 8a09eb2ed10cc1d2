using System.Security.AccessControl;

namespace bt
{
    /// <summary>
    /// The security descriptor of one file, for the sections asked for. The path is the file's
    /// normalized long path.
    /// </summary>
    internal sealed class ara
    {
        private readonly string _path;
        private readonly AccessControlSections _sections;

        public ara(string path, AccessControlSections includeSections)
        {
            _path = path;
            _sections = includeSections;
        }
    }
}
