using System;
using pe;
using Values;

namespace ml
{
    /// <summary>
    /// One named attribute of a sync object, with its typed value and its kind flags (key,
    /// hidden, path ...). Attributes are compared by value.
    /// </summary>
    public class ConfigAttribute : IComparable<ConfigAttribute>
    {
        private readonly string _name;
        private readonly ValueBase _value;
        private readonly AttributeKind _kind;

        protected ConfigAttribute(string name, ValueBase value, AttributeKind kind)
        {
            _name = name;
            _value = value;
            _kind = kind;
        }

        public string Name
        {
            get { return _name; }
        }

        public ValueBase Value
        {
            get { return _value; }
        }

        public AttributeKind Kind
        {
            get { return _kind; }
        }

        /// <summary>
        /// Returns the value as T; a value of another type is converted from its text.
        /// </summary>
        public T GetValue<T>()
        {
            T result;
            if (_value == null)
            {
                return default(T);
            }
            if (_value.TryGetValue<T>(out result))
            {
                return result;
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)_value.ValueText;
            }
            return (T)Convert.ChangeType(_value.ValueText, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Values of one type compare by that type's rule; values of different types by their
        /// text. A missing value sorts first.
        /// </summary>
        public int CompareTo(ConfigAttribute other)
        {
            if (other == null || other._value == null)
            {
                return _value == null ? 0 : 1;
            }
            if (_value == null)
            {
                return -1;
            }
            if (_value.GetType() == other._value.GetType())
            {
                return _value.CompareTo(other._value);
            }
            return string.CompareOrdinal(_value.ValueText, other._value.ValueText);
        }
    }
}
