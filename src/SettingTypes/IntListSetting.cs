/*
 * Validates and loads integer-list settings stored as text. Validate and LoadIntList both go
 * through ParseIntList. It splits the text, parses each piece as hex after a "0x" prefix or as a
 * general number otherwise, and wraps any failure in a DeploymentException. The setting itself
 * stays a string; only LoadIntList returns the parsed array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ach;
using Delimiters;
using Deployment.Resources;
using Providers4;

namespace SettingTypes
{
    /// <summary>
    /// Abstract base class that represents a setting value of an array of integers type.
    /// 
    /// It serializes the values in the form of semicolon separated numbers.
    /// The numbers can be a decimal number or a hexadecimal number prefixed with 0x.
    /// </summary>
    internal abstract class IntListSetting :  DeploymentSetting
    {
        internal IntListSetting(string key, string defaultValue) : base(key, defaultValue)
        {
        }

        public override Type ValueType
        {
            get { return typeof(String); }
        }

        public override Object Validate(Object value) 
        {
            // A null value passes as null. Any other value is parsed only to reject bad input, and
            // its string form is returned unchanged.
            if (value == null)
            {
                return null;
            }

            string stringValue = value.ToString();
            ParseIntList(Name, stringValue);

            return stringValue;
        }

        static int[] ParseIntList(string key, string value)
        {
            // Null or empty text yields an empty array rather than an error. Otherwise the text is
            // split on PathSeparators.SemicolonChars with empty pieces dropped.
            if (string.IsNullOrEmpty(value))
            {
                return new int[0];
            }
            string[] stringNumbers = value.Split(PathSeparators.SemicolonChars, StringSplitOptions.RemoveEmptyEntries);
            List<int> result = new List<int>(stringNumbers.Length);

            string prefix = "0x";

            // Convert each string to int value. 
            foreach (string s in stringNumbers)
            {
                try
                {
                    int v;
                    // The prefix check ignores case. "0xFFFFFFFF" parses as hex to -1, while
                    // "0x-1" throws.
                    if (s.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        v  = int.Parse(s.Substring(prefix.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // NumberStyles.Any also accepts forms such as "1,000", or "(5)" read as
                        // -5. A fraction like "5.5" throws.
                        v  = int.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
                    }

                    result.Add(v);
                }
                catch (Exception ex)
                {
                    // The message carries the whole setting text and the key, not the piece that
                    // failed.
                    throw new Microsoft.Web.Deployment.DeploymentException(ex, StringResources.ArgumentValueInvalid, value, key);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Convert a setting in the provider options to an int[] array.
        /// This helper deals with the cases where the setting is not set or is (the default) empty.
        /// </summary>
        public static int[] LoadIntList(string setting, ProviderInfo options)
        {
            string stringValue;
            // Missing options count as an unset setting and give an empty array.
            if (options == null)
            {
                stringValue = String.Empty;
            }
            else
            {
                stringValue = options.Target.GetSettingValue<string>(setting, String.Empty);
            }
            return ParseIntList(setting, stringValue);
        }        

        /// <summary>
        /// Check to see if a given integer exists in the array
        /// </summary>
        /// <returns>true if int exists in array, false otherwise</returns>
        public static bool ContainsValue(int key, int[] values)
        {
            // A linear scan. A null array gives false.
            if (values != null)
            {
                foreach (int value in values)
                {
                    if (key == value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
