using System;
using Microsoft.Web.Administration;

namespace BackupConfig
{
    /// <summary>
    /// The store's configuration: the server manager over applicationHost.config (the stand-in
    /// stubs/Microsoft.Web.Administration), read once and kept until a recycle clears it.
    /// </summary>
    internal static partial class BackupSettingsStore
    {
        static BackupSettingsStore()
        {
            _sharedLock = new object();
            AppDomain.CurrentDomain.ProcessExit += CleanOnShutDown;
        }

        /// <summary>
        /// Reads turnedOn, the server-level defaults and the settings each site may write.
        /// </summary>
        private static void InitializeConfiguration()
        {
            lock (_sharedLock)
            {
                if (_serverManager == null)
                {
                    _serverManager = new ServerManager();
                }
                _configuration = _serverManager.GetApplicationHostConfiguration();
                _backupSettingsCache = ReadBackupSettings();
                _backupSettingsProvider = ReadBackupSettingsProvider();
            }
        }
    }
}
