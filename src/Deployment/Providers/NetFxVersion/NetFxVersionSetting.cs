/*
 * Deployment setting named NetFxVersion, typed as a string, for an application pool's .NET
 * Framework version, with display text taken from string resources.
 */
using System;
using ach;
using Deployment.Resources;

namespace Deployment.Providers.NetFxVersion
{
    /// <summary>
    /// Setting for the .NET Framework version of an application pool.
    /// </summary>
    internal class NetFxVersionSetting : DeploymentSetting
    {
        internal const string NetFxVersionName = "NetFxVersion";

        /// <summary>
        /// Without a provider name, the setting belongs to appPoolNetFx.
        /// </summary>
        internal NetFxVersionSetting()
            : base(NetFxVersionName, "appPoolNetFx")
        {
        }

        /// <summary>
        /// Lets another provider own a setting of the same name.
        /// </summary>
        internal NetFxVersionSetting(string providerName)
            : base(NetFxVersionName, providerName)
        {
        }

        public override Type ValueType
        {
            get { return typeof(string); }
        }

        public override string DisplayName
        {
            get { return StringResources.DescriptionApplicationProviderSettingManagedRuntimeVersion; }
        }

        public override string Description
        {
            get { return StringResources.FriendlyNameApplicationProviderSettingManagedRuntimeVersion; }
        }
    }
}
