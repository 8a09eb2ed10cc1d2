/*
 * Registers the contentPathLib provider. Create returns a ContentPathProvider, and both Name and
 * the timestamp setting use ContentPathLibName, which ties the factory and its setting to one
 * provider name.
 */
using Deployment.Resources;

namespace Deployment.Providers.ContentPath
{
    /// <summary>
    /// The contentPathLib provider: the approot folder beside a site application's folder.
    /// </summary>
    [mr.ProviderAttribute]
    internal class ContentPathLibFactory : yb.ProviderBase
    {
        public override string Name { get { return ContentPathProvider.ContentPathLibName; } }
        protected override acp.ProviderBase Create(Providers4.ProviderInfo info, Session.DeploymentContext context) { return new ContentPathProvider(info, context); }
        public override string DisplayName { get { return StringResources.ContentPathLibProviderDescription; } }
        public override string Description { get { return StringResources.ContentPathLibProviderFriendlyName; } }
        public override string SiteName { get { return "Default Web Site"; } }
        public override ach.DeploymentSetting[] GetSupportedSettings() { return new ach.DeploymentSetting[] { new PackageTimestamps.SyncTimestampSetting(ContentPathProvider.ContentPathLibName) }; }
    }
}
