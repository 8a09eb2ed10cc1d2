using System.Collections;
using System.Collections.Generic;

namespace ip
{
    /// <summary>
    /// The provider factories the registry knows, for listing them; every registered factory is
    /// public, so the private ones asked for add none.
    /// </summary>
    internal class DeploymentProviderOptionsEnumerator : IEnumerable<yb.ProviderBase>
    {
        internal DeploymentProviderOptionsEnumerator(bool includePrivateProviders)
        {
        }

        public IEnumerator<yb.ProviderBase> GetEnumerator()
        {
            return DeploymentProviderRegistry.ProviderFactories.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
