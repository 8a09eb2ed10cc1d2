using System;
using ach;
using an;
using Deployment.Resources;

namespace Validation2
{
    /// <summary>
    /// An attribute with an 64 bit integer value
    /// </summary>
    abstract class LongValidator : DeploymentSetting
    {
        bool _nonNegative;

        protected LongValidator(string name, bool nonNegativeOnly, string description)
            : base(name, description)
	    {
            _nonNegative = nonNegativeOnly;
	    }
                
        /// <summary>
        /// The type of the value of this attribute
        /// </summary>
        public override Type ValueType
        {
            get { return typeof(Int64); }
        }

        public override string Name
        {
           get { return base.Name; }
        }

        public override string Description
        {
           get { return StringFormatter.Format(StringResources.DeploymentObjectLongParameter, Name); }
        }

        /// <summary>
        /// Validates that an object is a legal value for this attribute
        /// </summary>
        /// <param name="value">a legal value or null</param>
        /// <returns>a legal Int64 value</returns>
        /// <remarks>This routine throws an exception in case of an invalid value</remarks>
        public override object Validate(object value)
        {
            // Null means no value and is returned as is, not treated as an error.
            if (value == null)
            {
                return null;
            }

            Int64? int64Value = value as Int64?;
            // Non-Int64 values, including strings and other numeric types, are parsed from their
            // ToString text; for example "42" gives 42.
            if (int64Value == null && Int64.TryParse(value.ToString(), out long tempResult))
            {
                int64Value = tempResult;
            }

            if (int64Value != null)
            {
                // A negative value is refused only when the setting allows non-negative values
                // only.
                if (_nonNegative == false || int64Value.Value >= 0)
                {
                    return int64Value.Value;
                }
            }

            Int64 min;
            if (_nonNegative == true)
            {
                 min = 0;
            }
            else
            {
                 min = Int64.MinValue;
            }
            // The error reports the allowed range: 0 or Int64.MinValue up to Int64.MaxValue.
            throw new Microsoft.Web.Deployment.DeploymentException(StringResources.InvalidValueForSetting, value, Name, min, Int64.MaxValue);
        }
    }
}
