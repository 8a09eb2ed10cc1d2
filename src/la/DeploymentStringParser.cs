/*
 * Walks a directive string from left to right, taking each name up to '=' and then a value that
 * runs to the next comma or sits between matching quotes, and collects the pairs into a
 * case-insensitive dictionary of ObjectAttribute.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Deployment.Resources;
using Microsoft.Web.Deployment;

namespace la
{
    /// <summary>
    /// Reads a directive string such as objectName=filePath,absolutePath="a\.txt$" into its rules.
    /// A value may be wrapped in double or single quotes, which lets it hold commas; names are
    /// case-insensitive and each may appear once.
    /// </summary>
    internal class DeploymentStringParser
    {
        internal Dictionary<string, ObjectAttribute> Parse(string directive)
        {
            Dictionary<string, ObjectAttribute> rules = new Dictionary<string, ObjectAttribute>(StringComparer.OrdinalIgnoreCase);
            int position = 0;
            // An empty directive gives an empty dictionary.
            while (position < directive.Length)
            {
                // Fails when there is no '=' left or when '=' comes first, so no name precedes it.
                int equals = directive.IndexOf('=', position);
                if (equals <= position)
                {
                    throw new DeploymentException(StringResources.InvalidSkipDirective, new object[] { directive });
                }
                // Names are trimmed, so "a=b, c=d" yields c, not " c"; values are not trimmed.
                string name = directive.Substring(position, equals - position).Trim();
                position = equals + 1;

                StringBuilder value = new StringBuilder();
                // Quotes count only directly after '='; in "a= 'x'" the space makes the quotes
                // part of the value.
                if (position < directive.Length && (directive[position] == '"' || directive[position] == '\''))
                {
                    char quote = directive[position];
                    // There is no escaping: the value ends at the next same quote, so it cannot
                    // contain that quote but may contain commas and the other quote.
                    int close = directive.IndexOf(quote, position + 1);
                    if (close < 0)
                    {
                        throw new DeploymentException(StringResources.InvalidSkipDirective, new object[] { directive });
                    }
                    value.Append(directive, position + 1, close - position - 1);
                    position = close + 1;
                    // After the closing quote only a comma or the end is allowed.
                    if (position < directive.Length && directive[position] != ',')
                    {
                        throw new DeploymentException(StringResources.InvalidSkipDirective, new object[] { directive });
                    }
                }
                else
                {
                    // For objectName=filePath,absolutePath="a\.txt$" the first value is "filePath"
                    // and position stops at the comma.
                    int comma = directive.IndexOf(',', position);
                    int end = comma < 0 ? directive.Length : comma;
                    value.Append(directive, position, end - position);
                    position = end;
                }
                // Steps past the comma; at the end it just passes the length, so a trailing comma
                // ends the loop without a further rule.
                position++;

                // A blank name or one already present, in any case, makes the whole directive
                // invalid.
                if (name.Length == 0 || rules.ContainsKey(name))
                {
                    throw new DeploymentException(StringResources.InvalidSkipDirective, new object[] { directive });
                }
                rules.Add(name, new ObjectAttribute(name, value.ToString()));
            }
            return rules;
        }
    }
}
