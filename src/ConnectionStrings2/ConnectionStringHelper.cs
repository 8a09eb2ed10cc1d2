/*
 * Static helpers for connection-string text. They parse strings through DbConnectionStringBuilder
 * to drop keys such as passwords, test whether a string parses at all, and decide from a setting
 * whether a stored string keeps its password. They also join lines and add brackets or quotes
 * around values.
 */
namespace ConnectionStrings2
{
    using System;
    using System.Collections.Specialized;
    using System.Data.Common;
    using System.Text;
    using SettingsCollections;

    internal static class ConnectionStringHelper
    {
        public static string RemoveConnectionStringKeys(string connectionString, string[] keys)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            foreach (string key in keys)
            {
                // DbConnectionStringBuilder matches keys case-insensitively, so "pwd" or
                // "PASSWORD" in the input are also removed.
                if (builder.ContainsKey(key))
                {
                    builder.Remove(key);
                }
            }
            // The builder re-serializes the remaining pairs, so spacing and quoting can differ
            // from the input.
            return builder.ConnectionString;
        }

        public static bool IsValidConnectionString(string connectionString)
        {
            // A string without any "=" is rejected without parsing, since it cannot hold a
            // key/value pair.
            if (string.IsNullOrEmpty(connectionString) || !connectionString.Contains("="))
            {
                return false;
            }

            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            try
            {
                // The setter throws on malformed input. Any exception at all is reported as
                // invalid.
                builder.ConnectionString = connectionString;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static string GetStorableConnectionString(SettingsCollection settings, DbConnectionStringBuilder builder)
        {
            string result;
            // The setting defaults to false, so passwords are stripped unless
            // storeConnectionStringPassword is explicitly true.
            if (!settings.GetSettingValue<bool>("storeConnectionStringPassword", false))
            {
                result = StripPasswords(builder);
            }
            else
            {
                result = builder.ConnectionString;
            }
            return result;
        }

        public static string StripPassword(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            return StripPasswords(builder);
        }

        public static string StripPasswords(DbConnectionStringBuilder builder)
        {
            // Both common spellings of the password key are removed.
            string[] passwordKeys = new string[] { "Password", "Pwd" };
            return RemoveConnectionStringKeys(builder.ConnectionString, passwordKeys);
        }

        public static string ToMultilineString(StringCollection lines)
        {
            StringBuilder builder = new StringBuilder();
            foreach (string line in lines)
            {
                builder.AppendLine(line);
            }
            return builder.ToString();
        }

        public static string WrapInBrackets(string value)
        {
            return Wrap(value, "[", "]");
        }

        public static string WrapInSingleQuotes(string value)
        {
            return Wrap(value, "'", "'");
        }

        public static string WrapInDoubleQuotes(string value)
        {
            return Wrap(value, "\"", "\"");
        }

        /// <summary>
        /// Adds only the missing delimiter. For example, "abc" becomes "[abc]", "[abc" becomes
        /// "[abc]" and "[abc]" is returned unchanged.
        /// </summary>
        private static string Wrap(string value, string prefix, string suffix)
        {
            if (!value.StartsWith(prefix, StringComparison.Ordinal))
            {
                value = prefix + value;
            }
            if (!value.EndsWith(suffix, StringComparison.Ordinal))
            {
                value = value + suffix;
            }
            return value;
        }
    }
}
