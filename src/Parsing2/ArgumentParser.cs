/*
 * Turns a string such as a=1,b='x,y' into a case-insensitive dictionary of keys and parsed values.
 * FindSmartIndexOf finds the first delimiter that is outside quotes. ParseKeyValues uses it first
 * for commas and then for the equals sign, strips the outer quotes and hands each pair to the
 * subclass's ParseValue. Subclasses supply ParseValue and the reaction to a repeated key.
 * SplitBySpaces is a separate quote-aware helper for lists separated by spaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Parsing2
{
    internal abstract class ArgumentParser<T>
    {
        private const char SingleQuote = '\'';
        private const char DoubleQuote = '"';
        private const char Comma = ',';
        private const char AssignmentOperator = '=';
        private const char Space = ' ';

        protected abstract T ParseValue(string settingName, string settingValue);

        protected abstract void HandleObjectParameterAlreadySpecified(string setting);

        /// <summary>
        /// A quote that matches the top of the stack closes it, and any other quote opens a new
        /// level, so "a 'b' c" nests correctly. A delimiter counts only at depth zero. For
        /// "x='a,b',y" with a comma this returns 7. An unclosed quote hides every later delimiter
        /// and gives -1.
        /// </summary>
        private static int FindSmartIndexOf(string values, char delimiter)
        {
            var index = -1;
            var quoteStack = new Stack();

            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] == delimiter)
                {
                    if (quoteStack.Count == 0)
                    {
                        index = i;
                        break;
                    }
                }

                if (values[i] == SingleQuote || values[i] == DoubleQuote)
                {
                    if (quoteStack.Count == 0 || (char)quoteStack.Peek() != values[i])
                    {
                        quoteStack.Push(values[i]);
                    }
                    else
                    {
                        quoteStack.Pop();
                    }
                }
            }

            return index;
        }

        internal Dictionary<string, T> ParseKeyValues(string values)
        {
            var settings = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
            string settingString;
            int requestedDelimiter;
            string rawKey;
            string rawValue;
            string parsedKey;
            string parsedValue;

            // Each pass removes one setting from the front of values until nothing is left.
            while (!String.IsNullOrEmpty(values))
            {
                // Parse the first name-value pair string and add it to the value indexing process without the name-value pair string
                requestedDelimiter = FindSmartIndexOf(values, Comma);

                if (requestedDelimiter == -1)
                {
                    //Last setting
                    settingString = values;
                }
                else
                {
                    settingString = values.Substring(0, requestedDelimiter);
                }

                // Only the first unquoted equals sign splits, so "a=b=c" gives key "a" and value
                // "b=c".
                var equalsIndex = FindSmartIndexOf(settingString, AssignmentOperator);

                // name portion
                if (equalsIndex == -1)
                {
                    // A flag
                    rawKey = settingString;
                    // A setting with no equals sign is a flag with an empty value.
                    rawValue = string.Empty;
                }
                else
                {
                    rawKey = settingString.Substring(0, equalsIndex);

                    // value portion
                    if (equalsIndex < (settingString.Length - 1))
                    {
                        rawValue = settingString.Substring(equalsIndex + 1);
                    }
                    else
                    {
                        rawValue = String.Empty;
                    }
                }

                // Trim removes every leading and trailing single quote first, then double quotes.
                // So "'x'" becomes x, while a value of double quote, x in single quotes, double
                // quote becomes 'x'.
                parsedKey = rawKey.Trim(SingleQuote).Trim(DoubleQuote);
                parsedValue = rawValue.Trim(SingleQuote).Trim(DoubleQuote);

                // Keys repeat regardless of case. If the handler returns normally, Add below
                // throws ArgumentException for the duplicate.
                if (settings.ContainsKey(parsedKey))
                {
                    HandleObjectParameterAlreadySpecified(parsedKey);
                }

                settings.Add(parsedKey, ParseValue(parsedKey, parsedValue));

                // A trailing comma, as in "a=1,", ends the loop without adding an empty setting.
                if (requestedDelimiter != -1 && requestedDelimiter < values.Length - 1)
                {
                    values = values.Substring(requestedDelimiter + 1);
                }
                else
                {
                    values = null;
                }
            }
            return settings;
        }

        /// <summary>
        /// Unlike ParseKeyValues, quotes are kept. "a  'b c' d" gives a, 'b c' and d.
        /// </summary>
        static protected List<string> SplitBySpaces(string values)
        {
            var valueList = new List<string>();

            if (!String.IsNullOrEmpty(values))
            {
                int location;
                var remainder = values.Trim();

                while (true)
                {
                    location = FindSmartIndexOf(remainder, Space);
                    // The remainder is trimmed, so it never starts with a space; the loop stops
                    // when no unquoted space is left.
                    if (location <= 0)
                    {
                        break;
                    }

                    valueList.Add(remainder.Substring(0, location));
                    // Trimming here folds runs of spaces, so empty entries are not added.
                    remainder = remainder.Substring(location + 1).Trim();
                }

                //Only on last setting in the list
                if (!String.IsNullOrEmpty(remainder))
                {
                    valueList.Add(remainder);
                }
            }

            return valueList;
        }
    }
}
