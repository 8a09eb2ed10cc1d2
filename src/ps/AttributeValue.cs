/*
 * Wraps a FileAttributes flag set as a typed value: text is parsed by attribute name, the byte
 * form is the four-byte integer, and ordering follows the numeric value.
 */
namespace ps
{
    using System;
    using System.IO;
    using mu;
    using Values;

    /// <summary>
    /// The attributes of a file or folder (read-only, hidden, archive ...), stored as their 32-bit
    /// value and shown as the attribute names.
    /// </summary>
    internal class AttributeValue : TypedValue<FileAttributes>
    {
        public AttributeValue(FileAttributes value)
            : base(value)
        {
        }

        public AttributeValue(byte[] data)
            : base(data)
        {
        }

        public override ValueBase CreateInstance(string value)
        {
            // Parsing ignores case and accepts comma-separated names, so "readonly, hidden" gives
            // ReadOnly|Hidden, which is 3.
            return new AttributeValue((FileAttributes)Enum.Parse(typeof(FileAttributes), value, true));
        }

        public override ValueBase CreateInstance(byte[] data)
        {
            return new AttributeValue(data);
        }

        protected override byte[] Serialize(FileAttributes value)
        {
            // BitConverter uses the machine byte order, so 3 becomes {3,0,0,0} on a little-endian
            // machine.
            return BitConverter.GetBytes((int)value);
        }

        protected override FileAttributes Deserialize(byte[] data)
        {
            // Reads the first four bytes; a shorter array throws.
            return (FileAttributes)BitConverter.ToInt32(data, 0);
        }

        protected override int CompareTo(TypedValue<FileAttributes> other)
        {
            return ((int)Value).CompareTo((int)other.Value);
        }

        public override string ValueText
        {
            get { return Value.ToString(); }
        }
    }
}
