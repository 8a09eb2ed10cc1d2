/*
 * Reports the installed IIS major and minor version, read from the InetStp registry key, as the
 * attributes iisMajorVersion and iisMinorVersion. The registry is read at most once per instance,
 * and later GetAttributes calls reuse the stored numbers.
 */
using System.Globalization;
using aab;
using acp;
using Deployment.Session;
using jw;
using Microsoft.Win32;
using nb;

namespace IisInfo
{
    internal class IisSystemInfoProvider : ProviderBase
    {
        private int _iisMajorVersion;
        private int _iisMinorVersion;
        private bool _registryValuesAttempted;
        private bool _registryReadAttempted;

        public IisSystemInfoProvider(DeploymentContext context)
            : base(context)
        {
        }

        public override string ProviderName
        {
            get { return "iisSystemInfo"; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return null;
        }

        public override void GetAttributes(AttributeWriter attrs)
        {
            // If the key or a value is missing, the fields keep 0 and the attributes read '0'.
            ReadRegistryValues();

            attrs.Add(new AttributeData("iisMajorVersion", _iisMajorVersion.ToString(CultureInfo.InvariantCulture)));
            attrs.Add(new AttributeData("iisMinorVersion", _iisMinorVersion.ToString(CultureInfo.InvariantCulture)));
        }

        private void TryReadRegistryValues()
        {
            if (_registryReadAttempted) return;

            RegistryKey key = RegistryHelper.OpenKey(
                "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\InetStp", false
            );
            try
            {
                // GetValue returns the supplied default 0 for an absent value; the int cast
                // requires the stored value to be a DWORD, and any other type throws
                // InvalidCastException.
                if (key != null)
                {
                    _iisMajorVersion  = (int)key.GetValue("MajorVersion", 0);
                    _iisMinorVersion  = (int)key.GetValue("MinorVersion", 0);
                }
            }
            finally
            {
                if (key != null) key.Dispose();
            }

            // This flag is set after the finally block, so an exception during the read leaves it
            // false and the next call tries again.
            _registryReadAttempted = true;
        }

        private void ReadRegistryValues()
        {
            if (_registryValuesAttempted) return;

            TryReadRegistryValues();

            _registryValuesAttempted = true;
        }
    }
}
