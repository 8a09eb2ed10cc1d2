/*
 * A typed value holding a string, which is converted to and from bytes as UTF-8. Comparison is
 * ordinal and case-sensitive, and ValueText is the string itself. The CreateInstance overloads
 * build a new StringBlob from either a string or bytes.
 */
namespace StringBlobs
{
  using System;
  using System.Text;
  using mu;
  using Values;

  internal class StringBlob : TypedValue<string>
  {
    public override ValueBase CreateInstance(string value)
    {
      return new StringBlob(value);
    }

    public override ValueBase CreateInstance(byte[] data)
    {
      return new StringBlob(data);
    }

    public StringBlob(byte[] data)
      : base(data)
    {
    }

    public StringBlob(string value)
      : base(value)
    {
    }

    protected override byte[] Serialize(string value)
    {
      return Encoding.UTF8.GetBytes(value);
    }

    protected override string Deserialize(byte[] data)
    {
      return Encoding.UTF8.GetString(data);
    }

    protected override int CompareTo(TypedValue<string> other)
    {
      return string.Compare(this.Value, other.Value, StringComparison.Ordinal);
    }

    public override string ValueText
    {
      get { return this.Value; }
    }
  }
}
