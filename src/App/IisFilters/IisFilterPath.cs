using System;
using System.Text;

namespace App.IisFilters
{
    internal class IisFilterPath
    {
        private bool _isAspNetFilter;
        private string[] _segments;
        private string _path;
        private string _aspNetVersion;

        public IisFilterPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            _path = path;
            // Requires at least three backslash-separated segments so both a file name and a
            // parent folder exist.
            _segments = _path.Split(new char[] { '\\' });
            if (_segments.Length >= 3)
            {
                string fileName = _segments[_segments.Length - 1];
                if (fileName.Equals("aspnet_filter.dll", StringComparison.OrdinalIgnoreCase) || fileName.Equals("aspnet_isapi.dll", StringComparison.OrdinalIgnoreCase))
                {
                    _isAspNetFilter = true;
                    string versionFolder = _segments[_segments.Length - 2];
                    // A folder such as "v4.0.30319" yields version "v4.0"; the leading 'v' is kept
                    // and only the first two dot parts are used.
                    if (versionFolder.StartsWith("v", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] versionParts = versionFolder.Split(new char[] { '.' });
                        if (versionParts.Length >= 2)
                        {
                            StringBuilder builder = new StringBuilder(versionParts[0].Substring(0));
                            builder.Append(".");
                            builder.Append(versionParts[1]);
                            _aspNetVersion = builder.ToString();
                        }
                    }
                }
            }
        }

        internal bool IsAspNetFilter
        {
            get { return _isAspNetFilter; }
        }

        internal string AspNetVersion
        {
            get { return _aspNetVersion; }
        }
    }
}
