using System;
using System.Data.Common;

namespace rk
{
    /// <summary>
    /// Comparisons of connection strings, the paths of the database providers.
    /// </summary>
    internal static class ParseHelpers
    {
        /// <summary>
        /// True when every key of pattern is in connectionString with the same value; keys match
        /// without regard to case, values as written. A text that is not a connection string
        /// matches nothing.
        /// </summary>
        internal static bool ConnectionStringMatches(string pattern, string connectionString)
        {
            DbConnectionStringBuilder patternBuilder = new DbConnectionStringBuilder();
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            try
            {
                patternBuilder.ConnectionString = pattern;
                builder.ConnectionString = connectionString;
            }
            catch (ArgumentException)
            {
                return false;
            }
            foreach (string key in patternBuilder.Keys)
            {
                object value;
                if (!builder.TryGetValue(key, out value) || !string.Equals(Convert.ToString(patternBuilder[key]), Convert.ToString(value), StringComparison.Ordinal))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The connection string with the key set to the value, added when absent.
        /// </summary>
        internal static string SetParameter(string connectionString, string key, string value)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            builder[key] = value;
            return builder.ConnectionString;
        }

        /// <summary>
        /// The connection string as SqlClient's builder takes it: an embedded (SQL CE) database's
        /// string keeps only the keys that builder knows; a server's is taken as written.
        /// </summary>
        internal static string ToSqlClientConnectionString(string connectionString, bool isEmbedded)
        {
            return isEmbedded ? RemoveUnknownKeys(connectionString) : connectionString;
        }

        /// <summary>
        /// The connection string less the keys SqlClient's builder does not know (those of a
        /// SQL CE file, such as Max Database Size or Version).
        /// </summary>
        internal static string RemoveUnknownKeys(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            System.Data.SqlClient.SqlConnectionStringBuilder known = new System.Data.SqlClient.SqlConnectionStringBuilder();
            foreach (string key in new System.Collections.ArrayList(builder.Keys))
            {
                if (!known.ContainsKey(key))
                {
                    builder.Remove(key);
                }
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// The connection string with the value of the key (its password) as the program uses it.
        /// The program keeps no password in an encrypted form, so the value stays as written; a
        /// text that is not a connection string throws.
        /// </summary>
        internal static string DecryptValue(string connectionString, string key)
        {
            try
            {
                new DbConnectionStringBuilder().ConnectionString = connectionString;
            }
            catch (ArgumentException e)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(e, Deployment.Resources.StringResources.InvalidConnectionString, connectionString);
            }
            return connectionString;
        }

        /// <summary>
        /// True when both are empty, equal without regard to case, or connection strings with the
        /// same keys and values (keys and values without regard to case).
        /// </summary>
        internal static bool ConnectionStringsEqual(string first, string second)
        {
            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second))
            {
                return string.IsNullOrEmpty(first) && string.IsNullOrEmpty(second);
            }
            if (string.Equals(first, second, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            DbConnectionStringBuilder firstBuilder = new DbConnectionStringBuilder();
            DbConnectionStringBuilder secondBuilder = new DbConnectionStringBuilder();
            try
            {
                firstBuilder.ConnectionString = first;
                secondBuilder.ConnectionString = second;
            }
            catch (ArgumentException)
            {
                return false;
            }
            if (firstBuilder.Count != secondBuilder.Count)
            {
                return false;
            }
            foreach (string key in firstBuilder.Keys)
            {
                object value;
                if (!secondBuilder.TryGetValue(key, out value) || !string.Equals(Convert.ToString(firstBuilder[key]), Convert.ToString(value), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The value of the key in the connection string; empty when it has none or is no
        /// connection string.
        /// </summary>
        internal static string GetConnectionValue(string key, string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            object value;
            try
            {
                builder.ConnectionString = connectionString;
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
            return builder.TryGetValue(key, out value) ? Convert.ToString(value) : string.Empty;
        }

        /// <summary>
        /// The part of value that stands where template holds {placeholder}: the value of the
        /// same key of both connection strings, with the template's text around the placeholder
        /// matched as written.
        /// </summary>
        internal static bool TryExtractValue(string placeholder, string template, string value, out string extracted)
        {
            extracted = null;
            DbConnectionStringBuilder templateBuilder = new DbConnectionStringBuilder();
            DbConnectionStringBuilder valueBuilder = new DbConnectionStringBuilder();
            try
            {
                templateBuilder.ConnectionString = template;
                valueBuilder.ConnectionString = value;
            }
            catch (ArgumentException)
            {
                return false;
            }
            string token = "{" + placeholder + "}";
            foreach (string key in templateBuilder.Keys)
            {
                string part = Convert.ToString(templateBuilder[key]);
                int index = part.IndexOf(token, StringComparison.OrdinalIgnoreCase);
                object valuePart;
                if (index >= 0 && valueBuilder.TryGetValue(key, out valuePart))
                {
                    string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(part.Substring(0, index)) + "(.*)" + System.Text.RegularExpressions.Regex.Escape(part.Substring(index + token.Length)) + "$";
                    System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(Convert.ToString(valuePart), pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        extracted = match.Groups[1].Value;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Splits a connection string that holds the placeholder: the string without it, no
        /// provider, and the string itself as the template. One without the placeholder is its
        /// own value, and the placeholder alone is its template.
        /// </summary>
        internal static bool TrySplitPlaceholder(string connectionString, string placeholder, out string value, out string provider, out string template)
        {
            provider = null;
            if (connectionString.IndexOf(placeholder, StringComparison.OrdinalIgnoreCase) < 0)
            {
                value = connectionString;
                template = placeholder;
                return false;
            }
            template = connectionString;
            value = connectionString.Replace(placeholder, string.Empty);
            return true;
        }

        /// <summary>
        /// The text trimmed; empty for null.
        /// </summary>
        internal static string Sanitize(string value)
        {
            return value == null ? string.Empty : value.Trim();
        }
    }
}
