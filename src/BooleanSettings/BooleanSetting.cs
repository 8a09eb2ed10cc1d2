/*
 * Wraps a bool as a TypedValue. The value is stored as the single byte that BitConverter produces
 * and is rebuilt either from text or from those bytes.
 */
using System;
using mu;
using Values;

namespace BooleanSettings
{
    internal class BooleanSetting : TypedValue<bool>
    {
        public override ValueBase CreateInstance(string pstrValue)
        {
            // bool.Parse accepts True or False in any letter case and throws on any other text.
            return new BooleanSetting(bool.Parse(pstrValue));
        }

        public override ValueBase CreateInstance(byte[] value)
        {
            return new BooleanSetting(value);
        }

        public BooleanSetting(byte[] value) : base(value) { }

        public BooleanSetting(bool value) : base(value) { }

        protected override byte[] Serialize(bool pValue)
        {
            return BitConverter.GetBytes(pValue);
        }

        protected override bool Deserialize(byte[] pValue)
        {
            // Only the first byte is read, and any nonzero value reads as true.
            return BitConverter.ToBoolean(pValue, 0);
        }

        protected override int CompareTo(TypedValue<bool> other)
        {
            // Follows bool ordering, so false sorts before true.
            return (this.Value.CompareTo(other.Value));
        }

        public override string ValueText
        {
            get
            {
                bool value = this.Value;
                return value.ToString();
            }
        }
    }
}
