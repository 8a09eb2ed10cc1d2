/*
 * Registers the runCommand provider and describes it with a name, a sample command, resource
 * strings and an example command line. It lists the settings the provider accepts. Create hands
 * the real work to App.Commands.RunCommandProvider. The file also defines
 * DontUseCommandExeSetting, which is scoped to the same runCommand name.
 */
using ach;
using App.Jobs;
using App.ReturnCodes;
using Configuration;
using Deployment.Resources;
using Deployment.Session;
using mr;
using oo;
using Permissions;
using Providers4;
using uu;
using WaitSettings;

namespace DorvoDex
{
    [ProviderAttribute]
    internal class RunCommandProvider : yb.ProviderBase
    {
        /// <summary>
        /// This value is both the provider Name and the scope passed to each provider-scoped
        /// setting, so changing it changes the keyword users type and the setting names together.
        /// </summary>
        internal const string RunCommandSettingName = "runCommand";

        /// <summary>
        /// The provider built here does the actual command execution; this class only describes it.
        /// </summary>
        protected override acp.ProviderBase Create(ProviderInfo providerInfo, DeploymentContext context)
        {
            return new App.Commands.RunCommandProvider(providerInfo, context);
        }

        /// <summary>
        /// A sample command, used by CommandLine to build the example sync line.
        /// </summary>
        public override string SiteName
        {
            get { return "net start MyService"; }
        }

        public override string Name
        {
            get { return RunCommandSettingName; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameRunCommand; }
        }

        public override string DisplayName
        {
            get { return StringResources.ProviderDescriptionRunCommand; }
        }

        /// <summary>
        /// Builds the sample sync line; with the values shown it gives dorvodex.exe -verb:sync
        /// -source:runCommand="net start MyService" -dest:auto.
        /// </summary>
        public override string CommandLine
        {
            get
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                builder.Append("dorvodex.exe -verb:sync -source:");
                builder.Append(Name);
                builder.Append("=");
                // The command is wrapped in double quotes so its spaces stay inside one -source
                // argument.
                builder.Append('"');
                builder.Append(SiteName);
                builder.Append('"');
                builder.Append(" -dest:auto");

                return builder.ToString();
            }
        }

        /// <summary>
        /// A new array is built on each call, so callers may change it without affecting later
        /// calls.
        /// </summary>
        public override DeploymentSetting[] GetSupportedSettings()
        {
            return new DeploymentSetting[] {
                new DontUseCommandExeSetting(),
                new JobObjectSetting(),
                new WaitAttemptsSetting(RunCommandProvider.RunCommandSettingName),
                new CommandSetting(RunCommandProvider.RunCommandSettingName),
                new SuccessReturnCodesSetting(RunCommandProvider.RunCommandSettingName)
            };
        }

        /// <summary>
        /// Running a command needs execute permission rather than read or write access.
        /// </summary>
        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.Execute; }
        }
    }
}

namespace Configuration
{
    internal class DontUseCommandExeSetting : ProviderSettingBase
    {
        internal const string DontUseCommandExeName = "dontUseCommandExe";

        /// <summary>
        /// Passes the setting's own name and the runCommand provider name, which ties this setting
        /// to that provider.
        /// </summary>
        public DontUseCommandExeSetting() : base(DontUseCommandExeName, DorvoDex.RunCommandProvider.RunCommandSettingName)
        {
        }
    }
}
