/*
 * A typed DateTime value stored as the eight bytes of DateTime.ToBinary, so the kind (UTC, local
 * or unspecified) survives a round trip through the byte form. Text is parsed and printed with the
 * invariant culture, and ordering follows DateTime's own comparison.
 */
namespace ValueTypes
{
	using Values;
	using mu;
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;

	internal class DateTimeValue : TypedValue<System.DateTime>
	{
		public override ValueBase CreateInstance(string value)
		{
			return new DateTimeValue(DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
		}

		public override ValueBase CreateInstance(byte[] value)
		{
			return new DateTimeValue(value);
		}

		public DateTimeValue(byte[] value) : base(value)
		{
		}

		public DateTimeValue(DateTime value) : base(value)
		{
		}

		protected override byte[] Serialize(DateTime value)
		{
			return BitConverter.GetBytes(value.ToBinary());
		}

		protected override DateTime Deserialize(byte[] value)
		{
			// Reads the first eight bytes; a shorter array throws.
			return DateTime.FromBinary(BitConverter.ToInt64(value, 0));
		}

		protected override int CompareTo(TypedValue<DateTime> other)
		{
			return this.Value.CompareTo(other.Value);
		}

		public override string ValueText
		{
			get
			{
				return this.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}
}
