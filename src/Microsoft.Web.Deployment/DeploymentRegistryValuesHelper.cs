/*
 * Typed registry settings that all read the same way: each RegValue<T> starts out holding its
 * default, and Load swaps in either that default or the subclass's Convert of the raw registry
 * object. Subclasses decide only the conversion: text, invariant-culture numbers, an unsigned
 * DWORD or a parsed Version. Load may be called again, and each call replaces Value.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// Typed registry values, each with a default that holds while the key or the value is absent.
    /// </summary>
    internal static class DeploymentRegistryValuesHelper
    {
        internal abstract class RegValue
        {
            protected RegValue(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }

            /// <summary>
            /// Reads the value from the key; a null key or a missing value gives the default.
            /// </summary>
            public abstract void Load(RegistryKey key);
        }

        internal abstract class RegValue<T> : RegValue
        {
            private readonly T _default;

            protected RegValue(string name, T defaultValue) : base(name)
            {
                _default = defaultValue;
                // Setting Value here means a setting that is never loaded still reads as its
                // default.
                Value = defaultValue;
            }

            public T Value { get; private set; }

            public override void Load(RegistryKey key)
            {
                object raw = key == null ? null : key.GetValue(Name);
                // Only an absent value falls back; a present one always goes through Convert, so a
                // value of the wrong shape makes Load throw instead of giving the default.
                Value = raw == null ? _default : Convert(raw);
            }

            protected abstract T Convert(object raw);
        }

        internal class RegValueString : RegValue<string>
        {
            public RegValueString(string name, string defaultValue) : base(name, defaultValue) { }

            protected override string Convert(object raw)
            {
                return raw.ToString();
            }
        }

        /// <summary>A DWORD; any non-zero number is true.</summary>
        internal class RegValueBool : RegValue<bool>
        {
            public RegValueBool(string name, bool defaultValue) : base(name, defaultValue) { }

            protected override bool Convert(object raw)
            {
                // A string value such as "1" also converts this way; "0" gives false.
                return System.Convert.ToInt32(raw, CultureInfo.InvariantCulture) != 0;
            }
        }

        internal class RegValueInt : RegValue<int>
        {
            public RegValueInt(string name, int defaultValue) : base(name, defaultValue) { }

            protected override int Convert(object raw)
            {
                return System.Convert.ToInt32(raw, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>A DWORD read as unsigned, so 0xFFFFFFFF stays 4294967295.</summary>
        internal class RegValueUInt : RegValue<uint>
        {
            public RegValueUInt(string name, uint defaultValue) : base(name, defaultValue) { }

            protected override uint Convert(object raw)
            {
                // The registry boxes a DWORD as int, so 0xFFFFFFFF arrives as -1, which ToUInt32
                // would reject; the unchecked cast keeps the bits. Any other raw type, such as a
                // string, goes through ToUInt32.
                return raw is int ? unchecked((uint)(int)raw) : System.Convert.ToUInt32(raw, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>A string such as "3.6.0.0".</summary>
        internal class RegValueVersion : RegValue<Version>
        {
            public RegValueVersion(string name, Version defaultValue) : base(name, defaultValue) { }

            protected override Version Convert(object raw)
            {
                // Version takes two to four parts, so "3" or "abc" throws here.
                return new Version(raw.ToString());
            }
        }
    }
}
