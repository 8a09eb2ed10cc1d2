/*
 * The "recycleApp" provider factory. It creates RecycleAppProvider instances and builds manifest
 * objects keyed by a "path" attribute. It lists a recycle-mode setting and a recycle-timeout
 * setting as supported, and supplies display text, a sample site path and sample command lines. It
 * requires both Server and Application permissions.
 */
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

        public override string Name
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
            // The settings' Name becomes the value of the "path" key attribute.
            mo.KeyAttribute = new nb.AttributeData("path", settings.Name);
            return mo;
        }

        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            return new ach.DeploymentSetting[] { new RecycleMode.RecycleModeProvider(), new Recycling.RecycleTimeoutSetting() };
        }

        public override string DisplayName
        {
            get
            {
                return StringResources.ProviderDescriptionRecycleApp;
            }
        }

        /// <summary>
        /// Fixed sample path, used here only in CommandLine.
        /// </summary>
        public override string SiteName
        {
            get { return "Default Web Site/myapp"; }
        }

        /// <summary>
        /// Builds two sample commands separated by a blank line, with the second indented 12
        /// spaces. The first syncs recycleApp to recycleApp="Default Web
        /// Site/myapp",recycleMode="…" using the text of Shape.AppPool. The second uses
        /// -source:recycleApp="Default Web Site/myapp" -dest:auto.
        /// </summary>
        public override string CommandLine
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("dorvodex.exe -verb:sync -source:"); sb.Append(Name);
                sb.Append(" -dest:"); sb.Append(Name); sb.Append("=");
                sb.Append('"'); sb.Append(SiteName); sb.Append('"');
                sb.Append(",");
                sb.Append("recycleMode"); sb.Append("=");
                Shape mode = Shape.AppPool;
                sb.Append('"'); sb.Append(mode.ToString()); sb.Append('"');
                // The two AppendLine calls end the first command and then add an empty line.
                sb.AppendLine("");
                sb.AppendLine("");
                sb.Append(' ', 12);
                sb.Append("dorvodex.exe -verb:sync -source:"); sb.Append(Name); sb.Append("=");
                sb.Append('"'); sb.Append(SiteName); sb.Append('"');
                sb.Append(" -dest:auto");

                return sb.ToString();

            }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameRecycleApp; }
        }

        public override PermissionFlags ProviderKind
        {
            get
            {
                return PermissionFlags.Server | PermissionFlags.Application;
            }
        }
    }
}
