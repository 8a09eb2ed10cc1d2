using System;
using Deployment.Resources;
using SettingsCollections;
using ResourceType = Microsoft.Web.Deployment.SetAclResourceTypeSettingInfo.SetAclResourceType;

namespace App.SetAcl
{
    /// <summary>
    /// Contains the setAclResourceType setting info.
    /// </summary>
    internal class SetAclProvider : ach.DeploymentSetting
    {
        /// <summary>
        /// Value names of option descriptors.
        /// </summary>
        internal const string SetAclResourceTypeSettingName = "setAclResourceType";

        /// <summary>
        /// Determines whether the 'AppPool' setting value is enabled.
        /// </summary>
        /// <param name="settings">Settings containing the setting values</param>
        /// <returns>'true' if the 'AppPool' setting value is enabled, 'false' otherwise</returns>
        internal static bool IsResourceTypeEnabled(SettingsCollection settings)
        {
            // True only when the setAclResourceType value is AppPool. A missing setting defaults
            // to None, which gives false.
            return settings.GetSettingValue<ResourceType>(SetAclResourceTypeSettingName, ResourceType.None) == ResourceType.AppPool;
        }

        /// <summary>
        /// Registers the setting name under the setAcl provider.
        /// </summary>
        public SetAclProvider() : base(SetAclResourceTypeSettingName, "setAcl") { }

        public override Type ValueType
        {
            get { return typeof(ResourceType); }
        }

        public override string DisplayName
        {
            get { return StringResources.SetAclResourceTypeSettingDescription; }
        }

        /// <summary>
        /// Description and DisplayName use each other's resource strings; swapping them changes the
        /// text the user sees.
        /// </summary>
        public override string Description
        {
            get { return StringResources.FriendlyNameSetAclResourceTypeSetting; }
        }
    }
}
