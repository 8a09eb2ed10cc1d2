using System;
using App.IisFilters;

namespace Microsoft.Web.Deployment.CrossPlatformRuleHandler
{
    /// <summary>
    /// What the path of a module image, ISAPI extension or filter tells of its bitness: an ASP.NET
    /// one (aspnet_isapi.dll, aspnet_filter.dll, webengine*.dll) with its version and the bitness
    /// of its framework folder (Framework: 32, Framework64: 64); one under the system folder,
    /// which a 32-bit worker process on a 64-bit machine finds in its own (WOW64) system folder;
    /// any other is one file of one bitness.
    /// </summary>
    internal class CrossPlatformPathInfo
    {
        private readonly bool _isAspNet;
        private readonly string _bitness;
        private readonly string _aspNetVersion;
        private readonly bool _couldBeWow;

        public CrossPlatformPathInfo(CrossPlatformContext context, string path)
        {
            string[] segments = (path ?? string.Empty).Split('\\');
            string file = segments[segments.Length - 1];
            if (file.StartsWith("webengine", StringComparison.OrdinalIgnoreCase) && segments.Length >= 3)
            {
                _isAspNet = true;
                string version = segments[segments.Length - 2];
                _aspNetVersion = version.Length >= 4 ? version.Substring(0, 4) : version;
            }
            else if (!string.IsNullOrEmpty(path))
            {
                IisFilterPath filter = new IisFilterPath(path);
                _isAspNet = filter.IsAspNetFilter;
                _aspNetVersion = filter.AspNetVersion;
            }
            if (_isAspNet && segments.Length >= 3)
            {
                string framework = segments[segments.Length - 3];
                if (framework.Equals("Framework64", StringComparison.OrdinalIgnoreCase))
                {
                    _bitness = "64";
                }
                else if (framework.Equals("Framework", StringComparison.OrdinalIgnoreCase))
                {
                    _bitness = "32";
                }
            }
            _couldBeWow = path != null && path.IndexOf("\\system32\\", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public bool IsAspNet
        {
            get { return _isAspNet; }
        }

        /// <summary>
        /// "32" or "64" for an ASP.NET path in a framework folder, else null.
        /// </summary>
        public string Bitness
        {
            get { return _bitness; }
        }

        /// <summary>
        /// The ASP.NET version, e.g. "v2.0".
        /// </summary>
        public string AspNetVersion
        {
            get { return _aspNetVersion; }
        }

        public bool CouldBeWow
        {
            get { return _couldBeWow; }
        }

        /// <summary>
        /// A module of one bitness (not one in the system folder, which either bitness loads)
        /// may be given that bitness as its precondition.
        /// </summary>
        public bool CanAutoPreconditionBitness
        {
            get { return !_couldBeWow; }
        }
    }
}
