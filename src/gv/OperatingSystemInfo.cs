using System;
using System.Xml.XPath;

namespace gv
{
    /// <summary>
    /// What a system info document (a package's systemInfo.xml) says of the machine that wrote
    /// it.
    /// </summary>
    internal class OperatingSystemInfo
    {
        private readonly XPathNavigator _systemInfo;

        public OperatingSystemInfo(XPathNavigator systemInfo)
        {
            _systemInfo = systemInfo;
        }

        /// <summary>
        /// The version of the program that wrote the document (its dorvodexVersion attribute, Reporting.SystemInfoProvider.DorvoDexVersionKey);
        /// the current version when the document gives none.
        /// </summary>
        public Version RuntimeVersion
        {
            get
            {
                XPathNavigator version = _systemInfo.SelectSingleNode("//@dorvodexVersion");
                if (version == null)
                {
                    return SettingsBase.SettingsBaseType.Version;
                }
                return new Version(version.Value);
            }
        }

        /// <summary>
        /// The major version of the operating system (its osVersion attribute); 0 when the
        /// document gives none.
        /// </summary>
        public int MajorVersion
        {
            get
            {
                XPathNavigator version = _systemInfo.SelectSingleNode("//@osVersion");
                int major;
                return version != null && int.TryParse(version.Value.Split('.')[0], out major) ? major : 0;
            }
        }

        /// <summary>
        /// The major version of the web server (the iisMajorVersion of its iisSystemInfo child); 0
        /// when the machine has none.
        /// </summary>
        public int IisMajorVersion
        {
            get
            {
                XPathNavigator version = _systemInfo.SelectSingleNode("//@iisMajorVersion");
                return version == null ? 0 : version.ValueAsInt;
            }
        }
    
        /// <summary>
        /// Whether the machine is 64-bit (its processorArchitecture attribute names a 64-bit
        /// one: x64, AMD64, IA64, ARM64).
        /// </summary>
        public bool Is64Bit()
        {
            XPathNavigator architecture = _systemInfo.SelectSingleNode("//@processorArchitecture");
            return architecture != null && architecture.Value.EndsWith("64", StringComparison.Ordinal);
        }
    }
}
