/*
 * Registers the systemInfo provider factory, which builds a Reporting.SystemInfoProvider for each
 * request and supports one setting, showConnectionData. Its permission flags include
 * HarmfulDelete, so BlockHarmfulDeleteRule.IsHarmfulDeleteBlocked returns true for it.
 */
using ach;
using Deployment.Resources;
using Deployment.Session;
using mr;
using oo;
using Providers4;

namespace App.SystemInfoApps
{
    [Provider]
    internal class SystemInfoProvider : yb.ProviderBase
    {
        public const string SystemInfoName = "systemInfo";
        public const string ShowConnectionDataName = "showConnectionData";

        public override string Name
        {
            get { return SystemInfoName; }
        }

        protected override acp.ProviderBase Create(ProviderInfo info, DeploymentContext context)
        {
            // A new provider is created on every call; the factory itself keeps no state.
            return new Reporting.SystemInfoProvider(info, context);
        }

        public override string DisplayName
        {
            get { return StringResources.SystemInfoProviderDescription; }
        }

        public override string SiteName
        {
            // No sample site is offered for this provider.
            get { return string.Empty; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameSystemInfo; }
        }

        public override DeploymentSetting[] GetSupportedSettings()
        {
            // Built fresh on each call and tied to this provider through SystemInfoName.
            ProviderSettingBase setting = new ProviderSettingBase(ShowConnectionDataName, SystemInfoName, true);
            return new DeploymentSetting[] { setting };
        }

        public override Permissions.PermissionFlags ProviderKind
        {
            get { return Permissions.PermissionFlags.Administrator | Permissions.PermissionFlags.HarmfulDelete | Permissions.PermissionFlags.ReadOnly; }
        }
    }
}
