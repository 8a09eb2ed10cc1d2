using System;
using System.Globalization;

namespace ach
{
    /// <summary>
    /// A setting a provider supports: its name, the provider it belongs to, the type of its value
    /// and the two texts shown for it. Subclasses check values in Validate.
    /// </summary>
    [Serializable]
    public abstract class DeploymentSetting
    {
        private string _name;
        private string _providerName;

        protected internal DeploymentSetting(string name, string providerName)
        {
            _name = name;
            _providerName = providerName;
        }

        public virtual string Name
        {
            get { return _name; }
        }

        public string ProviderName
        {
            get { return _providerName; }
        }

        public abstract Type ValueType { get; }

        /// <summary>
        /// Set on the settings of a read-only source when they are listed for it.
        /// </summary>
        public bool DoAllDependsOnCheck { get; set; }

        public virtual string DisplayName
        {
            get { return Name; }
        }

        public virtual string Description
        {
            get { return Name; }
        }

        /// <summary>
        /// Returns the value as ValueType: null stays null, an enum is parsed by name ignoring case,
        /// anything else is converted from its invariant text. A value that does not convert throws.
        /// </summary>
        public virtual object Validate(object value)
        {
            if (value == null || ValueType.IsInstanceOfType(value))
            {
                return value;
            }

            string text = value.ToString();
            if (ValueType.IsEnum)
            {
                return Enum.Parse(ValueType, text, true);
            }

            return Convert.ChangeType(text, ValueType, CultureInfo.InvariantCulture);
        }
    }
}
