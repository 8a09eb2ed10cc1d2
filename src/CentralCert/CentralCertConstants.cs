namespace CentralCert
{
    using System.Diagnostics.CodeAnalysis;   // SuppressMessage

    internal static class CentralCertConstants
    {
        internal const string IisRegistryKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\IIS";
        internal const string CentralCertProviderName = "CentralCertProvider";
        internal const string CentralCertProviderKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\IIS\\CentralCertProvider";
        internal const string PasswordKey = "Password";
        internal const string PrivateKeyPasswordKey = "PrivateKeyPassword";
        internal const string CertStoreLocationKey = "CertStoreLocation";
        internal const string EnabledKey = "Enabled";
        internal const string PollingIntervalKey = "PollingInterval";
        internal const string UserNameKey = "UserName";

        // Important to keep the parameters sorted
        internal static string[] AllSettingNames = new string[] 
        {   
            CertStoreLocationKey,
            EnabledKey,
            PasswordKey,
            PollingIntervalKey,
            PrivateKeyPasswordKey,
            UserNameKey
        };
    }
}
