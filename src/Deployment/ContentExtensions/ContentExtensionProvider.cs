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

        /// <summary>
        /// A virtual directory's content goes with it: a web server configuration's
        /// virtualDirectory has the folder its physicalPath names, with its files, as a child.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<acp.ProviderBase> GetChildProviders(fy.SyncItem item, up.ProviderOptions options)
        {
            ml.ConfigAttribute physicalPath;
            if (item.Provider is fz.ElementProvider && item.Name == "virtualDirectory" && item.Attributes.TryGetValue("physicalPath", out physicalPath))
            {
                string path = System.Environment.ExpandEnvironmentVariables(physicalPath.GetValue<string>());
                yield return new xq.ProviderFilter(item.ProviderInfo, item.Context, null, path, new hf.ProviderFolder(path));
            }
        }
        public override string DisplayName { get { return StringResources.FriendlyNameContentExtension; } }
        public override string Description2 { get { return StringResources.DescriptionContentExtension; } }
    }
}
