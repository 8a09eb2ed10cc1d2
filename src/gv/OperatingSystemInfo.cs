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
    }
}
