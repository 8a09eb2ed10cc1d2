using Microsoft.Web.Hosting;

namespace ProviderContexts
{
    /// <summary>
    /// Provides a context to current provider environment.
    /// </summary>
    public class ProviderContext
    {
        private FileSystem.IFileSystemProvider environment;
        internal ProviderContext(FileSystem.IFileSystemProvider fileSystemProvider)
        {
            environment = fileSystemProvider;
        }

        /// <summary>
        /// Gets a context that provides access to the specified file. Use the context 
        /// to gain access to the file.
        /// </summary>
        /// <param name="uri">A request URI.</param>
        public FileMetadata.FileEntry GetFileSystem(string uri)
        {
            return environment.GetFileSystemContext(uri);
        }

        /// <summary>
        /// Gets a manifest object for the given provider settings.
        /// </summary>
        public dd.IManifestObject CreateManifest(Deployment.Settings.ProviderSettings settings)
        {
            Providers4.ProviderInfo info = new Providers4.ProviderInfo(settings);
            // Only applications that implement the manifest factory can produce manifest objects.
            Manifests.IManifestFactory factory = info.Application as Manifests.IManifestFactory;
            if (factory == null)
                throw et.DeploymentErrors.Create(settings.Path, "ProviderDoesNotSupportManifestObjects");
            return factory.CreateManifestObject(info, this);
        }
    }
}
