using System.Collections.Generic;
using gv;

namespace Microsoft.Web.Deployment.CrossPlatformRuleHandler
{
    /// <summary>
    /// What CrossPlatformRule knows of one sync: the data it gathers, the source machine's system
    /// information, whether a 32-bit source goes to a 64-bit destination (which the destination's
    /// says), and the destination's sites (by id, and their applications' pools) as it reads them.
    /// </summary>
    internal class CrossPlatformContext
    {
        private readonly CrossPlatformData _data;
        private readonly OperatingSystemInfo _source;
        private readonly bool _is32to64;

        public CrossPlatformContext(CrossPlatformData data, OperatingSystemInfo source, OperatingSystemInfo destination, bool is32to64)
        {
            _data = data;
            _source = source;
            _is32to64 = is32to64;
        }

        public CrossPlatformData BitData
        {
            get { return _data; }
        }

        public bool Is32to64
        {
            get { return _is32to64; }
        }

        public OperatingSystemInfo SourceSystemInfo
        {
            get { return _source; }
        }

        /// <summary>
        /// The destination's site names by site id.
        /// </summary>
        public Dictionary<string, string> SiteIdLookUp { get; set; }

        /// <summary>
        /// The destination's sites by name, each with its applications' pools by path.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> SiteToAppDictionary { get; set; }

        public string GlobalDefaultAppPool { get; set; }

        public bool CurrentPoolHasBeenMarked { get; set; }
    }
}
