using App.Markers;
using Deployment.Resources;
using SyncProviders;

namespace Deployment.ContentExtensions
{
    /// <summary>
    /// Registers the content extension provider; it only supplies a name and display text.
    /// </summary>
    [DeploymentMarker]
    class ContentExtensionProvider : SyncProviderBase
    { 
        public ContentExtensionProvider() : base(true) { }
        public override string ProviderName { get { return "ContentExtension"; } }
        public override string DisplayName { get { return StringResources.FriendlyNameContentExtension; } }
        public override string Description2 { get { return StringResources.DescriptionContentExtension; } }
    }
}
