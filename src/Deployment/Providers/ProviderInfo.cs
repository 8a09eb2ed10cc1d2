using System.Collections.Generic;

namespace Deployment.Providers
{
    /// <summary>
    /// Base class describing a provider by its name and its resource type.
    /// </summary>
    public abstract class ProviderInfo
    {
        internal const string DiscoveryKey = "discovery";
        internal const string ResourceKey = "resource";
        internal const string TypeKey = "type";

        /// <summary>
        /// The name of the provider.
        /// </summary>
        string _name;

        /// <summary>
        /// The resource type of the provider.
        /// </summary>
        zs.ResourceType _settings;

        /// <summary>
        /// Compares the provider's identity, which subclasses define.
        /// </summary>
        internal abstract bool IsEqual(ProviderInfo other);

        internal abstract List<string> GetParamList();

        /// <summary>
        /// Instantiates a new instance of the class.
        /// </summary>
        /// <param name="name">The name of the provider.</param>
        /// <param name="settings">The resource type of the provider.</param>
        protected ProviderInfo(string name, zs.ResourceType settings)
        {
            _name = name;
            _settings = settings;        
        }

        internal zs.ResourceType Settings { get { return _settings; } }

        internal string Name
        {
            get { return _name; }
            set { _name = value; }
        }

    }
}
