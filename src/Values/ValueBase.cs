/*
 * Base for typed values. Subclasses provide construction from text or bytes, comparison, raw and
 * serialized forms, and display text. Equality and the ==, !=, < and > operators all go through
 * intCompare, where two nulls are equal and null sorts below any value. So two values are equal
 * exactly when CompareTo returns 0.
 */
namespace Values
{
	using System;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using mu;
	[DebuggerDisplay("Value = {Value}, Type = {SufficientlyQualifiedType}")]
	public abstract class ValueBase : System.IComparable<ValueBase>
	{
		private string typeName;

		public abstract ValueBase CreateInstance(string value);

		public abstract ValueBase CreateInstance(byte[] value);

		public bool TryGetValue<T>(out T value)
		{
			// Succeeds only when the instance is a TypedValue<T> for this T; otherwise value is
			// default(T).
			TypedValue<T> concreteParameter = this as TypedValue<T>;
			if(concreteParameter == null)
			{
				value = default(T);
				return false;
			}
			value = concreteParameter.Value;
			return true;
		}

		public override bool Equals(object obj)
		{
			return AreEqual(this, obj as ValueBase);
		}

		public override int GetHashCode()
		{
			// Hashes RawValue, so hashing agrees with Equals only while CompareTo returns 0 just
			// for equal raw values.
			return RawValue.GetHashCode();
		}

		public static bool operator ==(ValueBase left, ValueBase right)
		{
			return AreEqual(left, right);
		}

		public static bool operator !=(ValueBase left, ValueBase right)
		{
			return !(AreEqual(left, right));
		}

		public static bool operator <(ValueBase lhs, ValueBase rhs)
		{
			return (intCompare(lhs, rhs) < 0);
		}

		public static bool operator >(ValueBase lhs, ValueBase rhs)
		{
			return (intCompare(lhs, rhs) > 0);
		}

		private static bool AreEqual(ValueBase lhs, ValueBase rhs)
		{
			return (intCompare(lhs, rhs) == 0);
		}

		private static int intCompare(ValueBase lhs, ValueBase rhs)
		{
			if(ReferenceEquals(lhs, rhs))
			{
				return 0;
			}
			if(ReferenceEquals(lhs, null))
			{
				return -1;
			}
			if(ReferenceEquals(rhs, null))
			{
				return 1;
			}
			return lhs.CompareTo(rhs);
		}

		public abstract int CompareTo(ValueBase other);

		public abstract object RawValue { get; }

		public abstract byte[] SerializedValue { get; }

		public abstract string ValueText { get; }

		internal string TypeName
		{
			get
			{
				// Computed once and cached. Path and string-blob values get an empty type name;
				// all others get their type's assembly identity.
				if(typeName == null)
				{
					if(this is vv.PathValue || this is StringBlobs.StringBlob)
					{
						typeName = string.Empty;
					}
					else
					{
						System.Type thisType = GetType();
						typeName = AssemblyLoading2.AssemblyLoader.GetAssemblyIdentity(thisType);
					}
				}
				return typeName;
			}
		}

	}
}
