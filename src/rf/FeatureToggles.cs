namespace rf
{
    /// <summary>
    /// Switches that depend on what this machine has installed.
    /// </summary>
    internal static class FeatureToggles
    {
        private static bool? _isWebServerInstalled;

        /// <summary>
        /// True when the web server's setup key (HKLM\SOFTWARE\Microsoft\InetStp) exists. Read
        /// once per process.
        /// </summary>
        internal static bool IsWebServerInstalled
        {
            get
            {
                if (!_isWebServerInstalled.HasValue)
                {
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp", false))
                    {
                        _isWebServerInstalled = key != null;
                    }
                }
                return _isWebServerInstalled.Value;
            }
        }
    }
}
