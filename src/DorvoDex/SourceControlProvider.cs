using Deployment.Session;
using mr;
using Permissions;
using Providers4;
using uu;
using WaitSettings;

namespace DorvoDex
{
    /// <summary>
    /// The sourceControl factory: its path is the folder the source control command runs in; the
    /// program and its arguments come from the registry (SourceControlHandler,
    /// SourceControlDefaultCommand, SourceControlWhatIfCommand), the arguments also from the
    /// "command" setting.
    /// </summary>
    [ProviderAttribute]
    internal class SourceControlProvider : yb.ProviderBase
    {
        protected override acp.ProviderBase Create(ProviderInfo providerInfo, DeploymentContext context)
        {
            return new act.SourceControlProvider(providerInfo, context);
        }

        public override string Name
        {
            get { return act.SourceControlProvider.SourceControlName; }
        }

        /// <summary>
        /// The settings the object provider reads: the arguments, and the waits for the command.
        /// </summary>
        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            return new ach.DeploymentSetting[] {
                new si.StringSetting("command", Name),
                new WaitAttemptsSetting(Name),
                new CommandSetting(Name)
            };
        }

        /// <summary>
        /// Like runCommand, this provider runs a program.
        /// </summary>
        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.Execute; }
        }
    }
}
