/*
 * Registers the createApp provider factory. Create works out whether the request has a path and
 * hands that flag, the name, the context and the target to ct.AppProviderFactory, which builds the
 * provider. The factory lists every app pool setting as supported. Its sample command syncs the
 * provider to itself, with SiteName quoted as the destination. Callers need both the administrator
 * and create permissions.
 */
using System.Collections.Generic;
using System.Text;
using ach;
using AppPools;
using Deployment.Resources;
using Deployment.Session;
using mr;
using Providers4;

namespace App.ApplicationSync
{
    [Provider]
    internal class CreateAppProvider : yb.ProviderBase
    {
        public const string CreateAppName = "createApp";

        public override string Name
        {
            get { return CreateAppName; }
        }

        protected override acp.ProviderBase Create(ProviderInfo info, DeploymentContext context)
        {
            // A path exists when reading from a package or when a name was given.
            bool hasPath = context.HasPackage || !string.IsNullOrEmpty(info.Name);
            // For example, with no package and an empty name, hasPath is false and the factory
            // receives the empty name unchanged.
            return ct.AppProviderFactory.Create(hasPath, info.Name, context, info.Target);
        }

        public override DeploymentSetting[] GetSupportedSettings()
        {
            List<DeploymentSetting> settings = new List<DeploymentSetting>();
            // ToArray returns a new array on each call, so callers cannot alter the shared list of
            // app pool settings through it.
            settings.AddRange(AppPoolSetting.GetAllSettings());
            return settings.ToArray();
        }

        public override string DisplayName
        {
            get { return StringResources.CreateAppProviderDescription; }
        }

        public override string SiteName
        {
            get { return "Default Web Site/My Application"; }
        }

        public override string CommandLine
        {
            get
            {
                // Builds a sample sync command in which the destination value is wrapped in double
                // quotes because the default site name contains spaces and a slash.
                StringBuilder builder = new StringBuilder();
                builder.Append("dorvodex.exe -verb:sync -source:");
                builder.Append(Name);
                builder.Append(" -dest:");
                builder.Append(Name);
                builder.Append("=");
                builder.Append('"');
                builder.Append(SiteName);
                builder.Append('"');
                return builder.ToString();
            }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameCreateApp; }
        }

        public override Permissions.PermissionFlags ProviderKind
        {
            get { return Permissions.PermissionFlags.Administrator | Permissions.PermissionFlags.Create; }
        }
    }
}
