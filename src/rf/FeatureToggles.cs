using System;

namespace rf
{
    /// <summary>
    /// Switches that depend on what this machine and its system offer.
    /// </summary>
    internal static class FeatureToggles
    {
        private static bool? _isWebServerInstalled;

        /// <summary>
        /// True when a web server of version 7 or newer (the one with the applicationHost
        /// configuration) is installed: its setup key HKLM\SOFTWARE\Microsoft\InetStp holds a
        /// MajorVersion of 7 or more. Read once per process.
        /// </summary>
        internal static bool IsWebServerInstalled
        {
            get
            {
                if (!_isWebServerInstalled.HasValue)
                {
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp", false))
                    {
                        object majorVersion = key == null ? null : key.GetValue("MajorVersion");
                        _isWebServerInstalled = majorVersion is int && (int)majorVersion >= 7;
                    }
                }
                return _isWebServerInstalled.Value;
            }
        }

        /// <summary>
        /// CPU rate limits on job objects exist from Windows 8 / Server 2012 (6.2) on.
        /// </summary>
        internal static bool IsCpuRateControlEnabled
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 2);
            }
        }

        /// <summary>
        /// The Classic .NET AppPool of an older system is kept from deletion.
        /// </summary>
        internal static bool ProtectClassicAppPool
        {
            get { return true; }
        }

        /// <summary>
        /// File times are set through the open file's handle, which takes the native file API:
        /// on Windows only; elsewhere they are set by path after the file is closed.
        /// </summary>
        internal static bool UseSafeHandles
        {
            get { return !jc.RuntimeContext.IsNonWindowsPlatform; }
        }
    }
}
