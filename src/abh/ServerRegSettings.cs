using System.Collections.Generic;
using Deployment.Session;
using Microsoft.Win32;
using Providers4;

namespace abh
{
    /// <summary>
    /// The serverRegSettings object: the web server's server-wide registry settings, the
    /// parameter keys of its services under HKEY_LOCAL_MACHINE. It has no path and no key; its
    /// children are those keys (regKey) that this machine has, each with its values and subkeys.
    /// </summary>
    internal class ServerRegSettings : jw.RegistryHelper
    {
        private static readonly string[] SettingKeys = new string[]
        {
            "SYSTEM\\CurrentControlSet\\Services\\HTTP\\Parameters",
            "SYSTEM\\CurrentControlSet\\Services\\W3SVC\\Parameters",
            "SYSTEM\\CurrentControlSet\\Services\\WAS\\Parameters",
        };

        public ServerRegSettings(ProviderInfo info, DeploymentContext context)
            : base(info, context, null, "HKEY_LOCAL_MACHINE")
        {
        }

        public override string ProviderName
        {
            get { return "serverRegSettings"; }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            return null;
        }

        public override dk.ObjectResolver GetObjectResolver()
        {
            return null;
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
        }

        public override IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            List<acp.ProviderBase> children = new List<acp.ProviderBase>();
            foreach (string settingKey in SettingKeys)
            {
                using (RegistryKey key = OpenKey(KeyPath + "\\" + settingKey, false))
                {
                    if (key != null)
                    {
                        children.Add(new jw.RegistryHelper(Info, Context, this, settingKey));
                    }
                }
            }
            return children;
        }

        public override void Add(fy.SyncItem source, bool whatIf)
        {
        }

        public override void Delete(bool whatIf)
        {
        }
    }
}
