/*
 * Pairs a value with the ConfigurationHost it came from; both are set at construction and exposed
 * read-only.
 */
using fz;

namespace Deployment.ValueHolders
{
    internal class ValueWithSource
    {
        object _wrappedValue;
        ConfigurationHost _sourceProvider;

        public ValueWithSource(ConfigurationHost sourceProvider, object wrappedValue)
        {
            _sourceProvider = sourceProvider;
            _wrappedValue = wrappedValue;
        }

        public object WrappedValue
        {
            get { return _wrappedValue; }
        }

        public ConfigurationHost SourceProvider
        {
            get { return _sourceProvider; }
        }
    }
}
