/*
 * Wraps a System.Version so that version values can be ordered through the IOrdered interface.
 */
using System;
using Ordering;

namespace hl
{
    internal class VersionComparable : IOrdered
    {
        private Version version;

        public VersionComparable(Version version)
        {
            this.version = version;
        }

        public bool IsGreaterThan(IOrdered other)
        {
            // The direct cast throws InvalidCastException when other is not a VersionComparable.
            VersionComparable otherVersion = (VersionComparable)other;
            return version > otherVersion.version;
        }

        public bool IsEqual(IOrdered other)
        {
            VersionComparable otherVersion = (VersionComparable)other;
            // Version's == operator treats two null versions as equal.
            return version == otherVersion.version;
        }

        public override string ToString()
        {
            // A null version prints as an empty string.
            if (version != null)
            {
                return version.ToString();
            }
            return string.Empty;
        }
    }
}
