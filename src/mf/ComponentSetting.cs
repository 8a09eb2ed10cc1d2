namespace mf
{
    /// <summary>
    /// The value of one setting a provider supports, as given on the command line or in a
    /// manifest; null until it is set. A value is stored as its setting checks and converts it.
    /// </summary>
    public class ComponentSetting
    {
        private readonly yb.ProviderBase _provider;
        private readonly ach.DeploymentSetting _setting;
        private object _value;
        private bool _isModified;

        internal ComponentSetting(yb.ProviderBase provider, ach.DeploymentSetting setting)
        {
            _provider = provider;
            _setting = setting;
        }

        /// <summary>
        /// The provider factory whose setting this is.
        /// </summary>
        public yb.ProviderBase Provider
        {
            get { return _provider; }
        }

        public string Name
        {
            get { return _setting.Name; }
        }

        public object Value
        {
            get { return _value; }
            set
            {
                _value = _setting.Validate(value);
                _isModified = true;
            }
        }

        /// <summary>
        /// The type of the setting's values.
        /// </summary>
        internal System.Type ProviderOption
        {
            get { return _setting.ValueType; }
        }

        internal bool IsModified
        {
            get { return _isModified; }
            set { _isModified = value; }
        }
    }
}
