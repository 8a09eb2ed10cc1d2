/*
 * Holds one value of type T, set only at construction, and bridges it to ValueBase: subclasses
 * supply the byte form and the ordering, and the base routes the untyped CompareTo, RawValue and
 * SerializedValue calls to them.
 */
namespace mu
{
    using Values;

    /// <summary>
    /// A value of type T that subclasses turn into bytes and back and compare.
    /// </summary>
    public abstract class TypedValue<T> : ValueBase
    {
        private T _value;

        protected TypedValue(T value)
        {
            _value = value;
        }

        protected TypedValue(byte[] data)
        {
            // Deserialize runs before the subclass constructor body, so an override must work from
            // data alone and not rely on subclass fields.
            _value = Deserialize(data);
        }

        public T Value
        {
            get { return _value; }
        }

        protected abstract byte[] Serialize(T value);

        protected abstract T Deserialize(byte[] data);

        protected abstract int CompareTo(TypedValue<T> other);

        public override int CompareTo(ValueBase other)
        {
            // A ValueBase of any other type fails this cast with InvalidCastException.
            return CompareTo((TypedValue<T>)other);
        }

        public override object RawValue
        {
            get { return _value; }
        }

        public override byte[] SerializedValue
        {
            // Serialized anew on each read.
            get { return Serialize(_value); }
        }
    }
}
