/*
 * Wraps a path string as a typed value whose byte form is UTF-8 and whose ordering ignores case.
 */
namespace vv
{
  using System;
  using System.Text;
  using mu;
  using Values;

  /// <summary>
  /// A path, such as the key attribute of a file or folder; paths compare without case.
  /// </summary>
  internal class PathValue : TypedValue<string>
  {
    public PathValue(string value)
      : base(value)
    {
    }

    public PathValue(byte[] data)
      : base(data)
    {
    }

    public override ValueBase CreateInstance(string value)
    {
      return new PathValue(value);
    }

    public override ValueBase CreateInstance(byte[] data)
    {
      return new PathValue(data);
    }

    protected override byte[] Serialize(string value)
    {
      // A null path throws from GetBytes.
      return Encoding.UTF8.GetBytes(value);
    }

    protected override string Deserialize(byte[] data)
    {
      return Encoding.UTF8.GetString(data);
    }

    protected override int CompareTo(TypedValue<string> other)
    {
      // Ordinal comparison with case ignored, so C:\Site and c:\SITE compare as 0 and no culture
      // rules apply.
      return string.Compare(this.Value, other.Value, StringComparison.OrdinalIgnoreCase);
    }

    public override string ValueText
    {
      // Shown as stored, with no formatting.
      get { return this.Value; }
    }
  }
}
