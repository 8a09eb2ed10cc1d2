/*
 * Replaces every ordinal match of a string with another string, scanning left to right without
 * overlapping matches.
 */
using System;
using System.Text;

namespace Text
{
    internal class TextReplacer
    {
        private TextReplacer()
        {
        }

        /// <summary>
        /// Replaces all instances of an old value with a new value.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        internal static string ReplaceAll(string value, string oldValue, string newValue)
        {
            // A null or empty oldValue returns value untouched, since an empty search string would
            // match at every position.
            if (string.IsNullOrEmpty(oldValue))
            {
                return value;
            }

            StringBuilder retval = new StringBuilder();

            string rest = value;
            while (true)
            {
                int index = rest.IndexOf(oldValue, StringComparison.Ordinal);
                if (index == -1)
                {
                    break;
                }

                retval.Append(rest.Substring(0, index));

                retval.Append(newValue);

                rest = rest.Substring(index + oldValue.Length);
                
            }

            // rest still equals value only when nothing matched; after any match it is a shorter
            // suffix. For "aaa", "aa" and "b", one match leaves rest as "a", giving "ba".
            if (rest != value)
            {
                retval.Append(rest);

                return retval.ToString();
            }

            // no replacements were made
            return value;
        }
    }
}
