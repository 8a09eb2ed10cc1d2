using System;
using pe;
using Values;

namespace nb
{
    /// <summary>
    /// An attribute a provider reports: a name and a value of a plain type (text, flag, number,
    /// time) or a typed value, with its kind flags.
    /// </summary>
    public class AttributeData : ml.ConfigAttribute
    {
        public AttributeData(string name, object value)
            : this(name, value, AttributeKind.Normal)
        {
        }

        public AttributeData(string name, object value, AttributeKind kind)
            : base(name, ToValue(value), kind)
        {
        }

        private static ValueBase ToValue(object value)
        {
            if (value == null || value is ValueBase)
            {
                return (ValueBase)value;
            }
            if (value is bool)
            {
                return new BooleanSettings.BooleanSetting((bool)value);
            }
            if (value is DateTime)
            {
                return new ValueTypes.DateTimeValue((DateTime)value);
            }
            if (value is long || value is int || value is uint)
            {
                return new Int64Values.Int64Value(Convert.ToInt64(value));
            }
            return new StringBlobs.StringBlob(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// An attribute read back from a package: the value is made from its serialized bytes by
        /// the value type its type name gives (an empty type name: a plain text value).
        /// </summary>
        public static AttributeData FromSerialized(string typeName, string name, byte[] value, AttributeKind kind)
        {
            ValueBase data;
            if (string.IsNullOrEmpty(typeName))
            {
                data = new StringBlobs.StringBlob(value);
            }
            else
            {
                data = Deployment.Serializers.SerializerFactory.GetOrCreateSerializer(typeName, value);
            }
            return new AttributeData(name, data, kind);
        }

        /// <summary>
        /// An attribute read back from a package manifest: the value is made from its text by the
        /// value type its type name gives (an empty type name: a plain text value).
        /// </summary>
        public static AttributeData Create(string typeName, string name, string value, AttributeKind kind)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return new AttributeData(name, value, kind);
            }
            ValueBase factory = (ValueBase)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(Type.GetType(typeName, true));
            return new AttributeData(name, factory.CreateInstance(value), kind);
        }
    }
}
