using System;
using Deployment.Session;
using Providers4;
using yk;

namespace App.ComObjects
{
    internal sealed class ComObject32Provider : RegistryProviderBase
    {
        public const string Comobject32Name = "comObject32";

        public ComObject32Provider(ProviderInfo info, DeploymentContext context) : base(info, context)
        {
        }

        public override string ProviderName
        {
            get { return Comobject32Name; }
        }

        protected override string RegistryRootPath
        {
            get
            {
                // Under WOW64 class registrations for 32-bit COM objects live under Wow6432Node,
                // so both the root and incoming key paths are redirected there.
                if (RegistryProviderBase.IsWow64)
                {
                    return "HKEY_CLASSES_ROOT\\Wow6432Node\\CLSID\\";
                }
                return "HKEY_CLASSES_ROOT\\CLSID\\";
            }
        }

        protected override string TranslateKeyPath(string keyPath)
        {
            if (!RegistryProviderBase.IsWow64)
            {
                return keyPath;
            }
            if (string.IsNullOrEmpty(keyPath))
            {
                return keyPath;
            }
            if (keyPath.StartsWith("HKEY_CLASSES_ROOT\\CLSID\\", StringComparison.OrdinalIgnoreCase))
            {
                // Only paths under the plain CLSID root are rewritten; others are returned
                // unchanged.
                return "HKEY_CLASSES_ROOT\\Wow6432Node\\CLSID\\" + keyPath.Substring("HKEY_CLASSES_ROOT\\CLSID\\".Length);
            }
            return keyPath;
        }
    }
}
