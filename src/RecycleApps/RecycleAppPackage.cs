using System.Text;
using Deployment.Resources;
using Deployment.Session;
using Manifests;
using Permissions;
using ProviderContexts;
using Providers4;
using RecycleProviders;
using Shapes;

namespace RecycleApps
{
    [mr.Provider]
    class RecycleAppPackage : yb.ProviderBase, IManifestFactory
    {
        public const string RecycleAppName = "recycleApp";

        public override string ProviderName
        {
            get { return RecycleAppName; }
        }

        protected override acp.ProviderBase Create(ProviderInfo providerSettings, DeploymentContext context)
        {
            return new RecycleAppProvider(providerSettings, context);
        }

        public dd.IManifestObject CreateManifestObject(ProviderInfo settings, ProviderContext source)
        {
            dd.IManifestObject mo = new dd.IManifestObject(settings, RecycleAppPackage.RecycleAppName);
            mo.iwe = new nb.AttributeData("path", settings.Name);
            return mo;
        }

        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            return new ach.DeploymentSetting[] { new RecycleMode.RecycleModeProvider(), new Recycling.RecycleTimeoutSetting() };
        }

        public override string Category
        {
            get
            {
                return StringResources.ProviderDescriptionRecycleApp;
            }
        }

        public override string DefaultSitePath
        {
            get { return "Default Web Site/myapp"; }
        }

        public override string SyncCommandText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("dorvodex.exe -verb:sync -source:"); sb.Append(ProviderName);
                sb.Append(" -dest:"); sb.Append(ProviderName); sb.Append("=");
                sb.Append('"'); sb.Append(DefaultSitePath); sb.Append('"');
                sb.Append(",");
                sb.Append("recycleMode"); sb.Append("=");
                Shape mode = Shape.AppPool;
                sb.Append('"'); sb.Append(mode.ToString()); sb.Append('"');
                sb.AppendLine("");
                sb.AppendLine("");
                sb.Append(' ', 12);
                sb.Append("dorvodex.exe -verb:sync -source:"); sb.Append(ProviderName); sb.Append("=");
                sb.Append('"'); sb.Append(DefaultSitePath); sb.Append('"');
                sb.Append(" -dest:auto");

                return sb.ToString();

            }
        }

        public override string Title
        {
            get { return StringResources.ProviderFriendlyNameRecycleApp; }
        }

        public override PermissionFlags PackageKind
        {
            get
            {
                return PermissionFlags.Server | PermissionFlags.Application;
            }
        }
    }
}
