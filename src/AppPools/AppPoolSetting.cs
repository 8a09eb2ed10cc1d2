/*
 * Describes the three application-pool settings of the createApp provider: managedRuntimeVersion,
 * enable32BitAppOnWin64 and managedPipelineMode. The constructor is private, so instances come
 * only from GetAllSettings. Each property switches on the setting's name, compared ignoring case,
 * to choose its value type and resource texts.
 */
using System.Collections.Generic;
using ach;
using an;
using Deployment.Resources;
using qv;

namespace AppPools
{
    internal class AppPoolSetting : DeploymentSetting
    {
        internal const string ManagedRuntimeVersionKey = "managedRuntimeVersion";
        internal const string Enable32BitAppOnWin64Key = "enable32BitAppOnWin64";
        internal const string ManagedPipelineModeKey = "managedPipelineMode";
        /// <summary>
        /// Returns the shared static array of the three names, in the same order in which
        /// GetAllSettings creates them.
        /// </summary>
        public static IEnumerable<string> SettingNames { get { return _defaultStringEnumSetting; } }

        public static IEnumerable<DeploymentSetting> GetAllSettings()
        {
            return new DeploymentSetting[] { new AppPoolSetting(ManagedRuntimeVersionKey), new AppPoolSetting(Enable32BitAppOnWin64Key), new AppPoolSetting(ManagedPipelineModeKey) };
        }

        /// <summary>
        /// Every instance is tied to the provider name createApp, whatever its setting name.
        /// </summary>
        private AppPoolSetting(string settingName) : base(settingName, "createApp") { }

        /// <summary>
        /// enable32BitAppOnWin64 is a bool and managedPipelineMode is a PipelineMode. Every other
        /// name, managedRuntimeVersion included, is a string.
        /// </summary>
        public override System.Type ValueType
        {
            get
            {
                if (Name.Equals(Enable32BitAppOnWin64Key, System.StringComparison.OrdinalIgnoreCase))
                {
                    return typeof(bool);
                }
                if (Name.Equals(ManagedPipelineModeKey, System.StringComparison.OrdinalIgnoreCase))
                {
                    return typeof(PipelineMode);
                }
                return typeof(string);
            }
        }

        public override string DisplayName
        {
            get
            {
                if (Name.Equals(Enable32BitAppOnWin64Key, System.StringComparison.OrdinalIgnoreCase))
                {
                    return StringResources.DescriptionApplicationProviderSettingEnable32BitAppOnWin64;
                }
                if (Name.Equals(ManagedPipelineModeKey, System.StringComparison.OrdinalIgnoreCase))
                {
                    return StringResources.DescriptionApplicationProviderSettingManagedPipelineMode;
                }
                if (Name.Equals(ManagedRuntimeVersionKey, System.StringComparison.OrdinalIgnoreCase))
                {
                    return StringResources.DescriptionApplicationProviderSettingManagedRuntimeVersion;
                }

                // Reached only when the name matches none of the three keys. The name is then
                // formatted into the generic string-setting text.
                return StringFormatter.Format(StringResources.ApplicationProviderStringSetting, new object[] { Name });
            }
        }

        public override string Description
        {
            get
            {
                if (Name.Equals(Enable32BitAppOnWin64Key, System.StringComparison.OrdinalIgnoreCase))
                {
                    return StringResources.FriendlyNameApplicationProviderSettingEnable32BitAppOnWin64;
                }
                if (Name.Equals(ManagedPipelineModeKey, System.StringComparison.OrdinalIgnoreCase))
                {
                    return StringResources.FriendlyNameApplicationProviderSettingManagedPipelineMode;
                }
                if (Name.Equals(ManagedRuntimeVersionKey, System.StringComparison.OrdinalIgnoreCase))
                {
                    return StringResources.FriendlyNameApplicationProviderSettingManagedRuntimeVersion;
                }
                // A name that matches no key is shown as it stands.
                return Name;
            }
        }

        private static string[] _defaultStringEnumSetting = new string[] { ManagedRuntimeVersionKey, Enable32BitAppOnWin64Key, ManagedPipelineModeKey };
    }
}
