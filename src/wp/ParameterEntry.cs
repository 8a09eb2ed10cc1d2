using Deployment.Settings;

namespace wp
{
    /// <summary>
    /// A stored parameter value of an application, with the provider settings it was matched to
    /// (none for a plain value).
    /// </summary>
    public class ParameterEntry
    {
        private readonly string _name;
        private string _value;
        private ProviderSettings _settings;

        public ParameterEntry(string name, string value)
            : this(name, value, null)
        {
        }

        public ParameterEntry(string name, string value, ProviderSettings settings)
        {
            _name = name;
            _value = value;
            _settings = settings;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public ProviderSettings Settings
        {
            get { return _settings; }
        }
    }
}
