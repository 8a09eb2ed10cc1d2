/*
 * Builds a manifest object from provider information and a provider context.
 */
namespace Manifests {
    internal interface IManifestFactory {
        dd.IManifestObject CreateManifestObject(Providers4.ProviderInfo providerInfo, ProviderContexts.ProviderContext context);
    }
}
