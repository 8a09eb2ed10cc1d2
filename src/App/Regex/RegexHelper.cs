/*
 * Wraps System.Text.RegularExpressions so that patterns run case-insensitive and culture-invariant
 * by default. A malformed pattern surfaces as a DeploymentException naming it, rather than an
 * ArgumentException. The escape and unescape helpers fall back to the input when the library
 * rejects it.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.Web.Deployment;

namespace App.Regex
{
    using Regex = System.Text.RegularExpressions.Regex;

    static class RegexHelper
    {
        /// <summary>
        /// Creates a <cref>System.Text.RegularExpressions.Regex</cref> object and wraps any errors.
        /// </summary>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public static Regex CreateRegex(string pattern)
        {
            // With the default options, e.g. the pattern ^web matches "Web.config".
            return CreateRegexWithOptions(pattern, defaultOptions);
        }

        /// <summary>
        /// Unescape a string when matching a literal string.
        /// </summary>
        /// <param name="value">Escaped string (e.g. default document Value attribute in the 
        /// IIS7 metabase)</param>
        /// <returns>Unescaped string</returns>
        public static string UnescapePattern(string value)
        {
            string result;
            try
            {
                // A value with an escape the library cannot read makes Unescape throw; the input
                // is then returned as it was.
                result = Regex.Unescape(value);
            }
            catch (ArgumentException)
            {
                result = value;
            }
            return result;
        }

        private static Regex CreateRegexWithOptions(string pattern, RegexOptions options)
        {
            Regex regex;
            try
            {
                regex = new Regex(pattern, options);
            }
            catch (ArgumentException ex)
            {
                throw new DeploymentException(ex, Deployment.Resources.StringResources.InvalidRegularExpression, pattern);
            }

            return regex;
        }

        public static bool IsMatchSafe(string input, string pattern)
        {
            bool isMatch;
            try
            {
                isMatch = Regex.IsMatch(input, pattern, defaultOptions);
            }
            catch (ArgumentException exception)
            {
                throw new DeploymentException(exception, Deployment.Resources.StringResources.InvalidRegularExpression, pattern);
            }

            return isMatch;
        }

        public static Match MatchSafe(string input, string pattern)
        {
            Match match;
            try
            {
                match = Regex.Match(input, pattern, defaultOptions);
            }
            catch (ArgumentException exception)
            {
                throw new DeploymentException(exception, Deployment.Resources.StringResources.InvalidRegularExpression, pattern);
            }

            return match;
        }

        public static string ReplaceAll(string input, string pattern, string replacement)
        {
            // Unlike the other matching helpers, this one lets an ArgumentException from a bad
            // pattern pass through unchanged.
            return Regex.Replace(input, pattern, replacement, defaultOptions);
        }

        public static bool AreEqual(Regex first, Regex second)
        {
            if (object.ReferenceEquals(first, second))
            {
                return true;
            }
            else if ((first == null) || (second == null))
            {
                return false;
            }

            // Equality is by pattern text alone, so two regexes with the same pattern but
            // different options compare equal; two nulls are equal through ReferenceEquals.
            return (first.ToString() == second.ToString());
        }

        public static string EscapeSafe(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            string result;
            try
            {
                result = Regex.Escape(value);
            }
            catch
            {
                // Any exception from Escape, not only ArgumentException, falls back to the input.
                result = value;
            }

            return result;
        }

        public static string EscapeIfInvalid(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            string result;
            try
            {
                // The test compiles with no options, not the defaults, and only checks whether the
                // pattern parses. E.g. "a.b" comes back as it is, so the dot still matches any
                // character, while "a(b" comes back as a\(b.
                Regex regex = new Regex(value);
                result = value;
            }
            catch (ArgumentException)
            {
                result = Regex.Escape(value);
            }

            return result;
        }

        /// <summary>
        /// Shared by CreateRegex, IsMatchSafe, MatchSafe and ReplaceAll.
        /// </summary>
        private static RegexOptions defaultOptions = RegexOptions.CultureInvariant | RegexOptions.IgnoreCase;
    }
}
