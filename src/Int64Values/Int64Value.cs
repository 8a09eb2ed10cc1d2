namespace Int64Values
{
    using Values;

    /// <summary>
    /// A 64-bit integer value, stored in BitConverter byte order and shown as invariant-culture
    /// text.
    /// </summary>
    internal class Int64Value : mu.TypedValue<long>
    {
        public override ValueBase CreateInstance(string dataAsString)
        {
            // NumberStyles.AllowLeadingSign accepts digits with an optional leading sign, so
            // whitespace or separators throw a FormatException; "-5" is accepted.
            return new Int64Value(long.Parse(dataAsString, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture));
        }

        public override ValueBase CreateInstance(byte[] data)
        {
            return new Int64Value(data);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Int64Value(byte[] data) : base(data)
        {
        }

        public Int64Value(long value) : base(value)
        {
        }

        protected override byte[] Serialize(long data)
        {
            return System.BitConverter.GetBytes(data);
        }

        protected override long Deserialize(byte[] data)
        {
            // Reads the first 8 bytes; an array shorter than 8 bytes throws.
            return System.BitConverter.ToInt64(data, 0);
        }

        protected override int CompareTo(mu.TypedValue<long> other)
        {
            return this.Value.CompareTo(other.Value);
        }

        public override string ValueText
        {
            get { return this.Value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        }
    }
}
