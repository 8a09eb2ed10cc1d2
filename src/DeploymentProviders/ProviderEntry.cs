/*
 * Read-only holder of provider settings, a name and optional extra data, all set only through the
 * constructors.
 */
using Deployment.Settings;

namespace DeploymentProviders
{
    /// <summary>
    /// Provider settings together with a name and optional extra data.
    /// </summary>
    internal class ProviderEntry
    {
        private ProviderSettings _provider;
        private string _name;
        /// <summary>
        /// Stays null when the two-argument constructor is used.
        /// </summary>
        private string _extraData;

        /// <summary>
        /// Chains to the two-argument constructor first, then records the extra data.
        /// </summary>
        internal ProviderEntry(ProviderSettings provider, string name, string extraData)
            : this(provider, name)
        {
            _extraData = extraData;
        }

        internal ProviderEntry(ProviderSettings provider, string name)
        {
            _provider = provider;
            _name = name;
        }

        internal ProviderSettings Provider
        {
            get
            {
                return _provider;
            }
        }

        internal string Name
        {
            get
            {
                return _name;
            }
        }

        internal string ExtraData
        {
            get
            {
                return _extraData;
            }
        }
    }
}
