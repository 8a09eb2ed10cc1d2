/*
 * Wraps a provider's settings behind read-only accessors. The constructor builds its own
 * ProviderSettings from the one passed in, and Name, Application, Target and Native read its Path,
 * ProviderKind, Components and the held settings themselves.
 */
using Deployment.Settings;
using SettingsCollections;
using yb;

namespace Providers4
{
    public class ProviderInfo
    {
        ProviderSettings _settings;

        internal ProviderInfo(ProviderSettings settings)
        {
            // The stored object is built by ProviderSettings' constructor from the argument, not
            // the argument itself, so Native returns the held instance.
            _settings = new ProviderSettings(settings);
        }

        public string Name
        {
            get { return _settings.Path; }
        }

        public ProviderBase Application
        {
            get { return _settings.ProviderKind; }
        }

        public SettingsCollection Target
        {
            get { return _settings.Components; }
        }

        public ProviderSettings Native
        {
            get { return _settings; }
        }
    }
}
