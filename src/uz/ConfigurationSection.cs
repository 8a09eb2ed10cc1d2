using System;
using ach;
using an;
using Deployment.Resources;

namespace uz
{
    /// <summary>
    /// A provider setting with a 32 bit integer value, such as waitAttempts or commandTimeout.
    /// </summary>
    [Serializable]
    internal abstract class ConfigurationSection : DeploymentSetting
    {
        private readonly bool _nonNegative;

        protected ConfigurationSection(string name, bool nonNegativeOnly, string providerName)
            : base(name, providerName)
        {
            _nonNegative = nonNegativeOnly;
        }

        public override Type ValueType
        {
            get { return typeof(int); }
        }

        public override string Description
        {
            get { return StringFormatter.Format(StringResources.DeploymentObjectIntegerParameter, Name); }
        }

        /// <summary>
        /// Returns the value as an int; null stays null. A value that is not a number, or is
        /// negative where only non-negative values are allowed, throws.
        /// </summary>
        public override object Validate(object value)
        {
            if (value == null)
            {
                return null;
            }

            int result;
            if (int.TryParse(value.ToString(), out result) && (!_nonNegative || result >= 0))
            {
                return result;
            }

            throw new Microsoft.Web.Deployment.DeploymentException(StringResources.InvalidValueForSetting, value, Name, _nonNegative ? 0 : int.MinValue, int.MaxValue);
        }
    }
}
