/*
 * Registers the machineConfig32 provider, which opens the 32-bit machine.config of the .NET
 * Framework version chosen for the target. Create resolves that version from the target, asks for
 * the matching machine.config path, and on a 64-bit runtime rewrites the path so it points into
 * the 32-bit framework folder. It then wraps the path in a VersionedConfigProvider named by this
 * provider. The only setting offered is the framework version, so callers can pick which runtime's
 * file is used.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;


namespace MachineWebConfig
{
    /// <summary>
    /// Provider that points to the 32-bit machine.config file of the runtime
    /// </summary>
    [mr.ProviderAttribute]
    internal class MachineWebConfigProvider : yb.ProviderBase
    {
        public const string MachineConfigKey = "machineConfig32";

        public override string Name
        {
            get
            {
                return "machineConfig32";
            }
        }

        protected override acp.ProviderBase Create(Providers4.ProviderInfo info,
                                    Deployment.Session.DeploymentContext context)
        {
            string path = App.VersionedConfig.VersionedConfigProvider.GetMachineConfigPath(
                App.VersionedConfig.VersionedConfigProvider.GetNetFxVersion(info.Target));

            // On a 64-bit runtime the lookup can return the framework64 folder, so that folder
            // name is swapped, turning "...\framework64\<version>\...\machine.config" into
            // "...\framework\<version>\...\machine.config"; the replacement is case-sensitive.
            if (abs.RuntimeEnvironment.Is64Bit)
            {
                path = path.Replace(
                    "framework64", "framework"
                    );
            }

            // The provider gets both this provider's name and the target name, which keeps the
            // resolved path separate from the name the target gave.
            return new App.VersionedConfig.VersionedConfigProvider(info, context,
                    this.Name,
                    path,
                    info.Name);
        }

        public override string DisplayName
        {
            get
            {
                return Deployment.Resources.StringResources.MachineConfigProviderDescription;
            }
        }
        public override string SiteName
        {
            get
            {
                // Fixed site name this provider reports.
                return "Default Web Site";
            }
        }

        public override string Description
        {
            get
            {
                return Deployment.Resources.StringResources.ProviderFriendlyNameMachineConfig32;
            }
        }

        public override Permissions.PermissionFlags ProviderKind
        {
            get
            {
                return Permissions.PermissionFlags.Web;
            }
        }

        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            // This setting is keyed by this provider's name, so its value reaches the version
            // lookup in Create.
            return new ach.DeploymentSetting[] { new Deployment.Providers.NetFxVersion.NetFxVersionSetting(this.Name) };
        }
    }
}
