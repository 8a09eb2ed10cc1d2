/*
 * Turns a comma-separated list of SQL object names into bare object names, dropping any schema
 * part and the enclosing brackets; names keep their order and duplicates are kept.
 */
using System;
using System.Collections.Generic;

namespace aam
{
    /// <summary>
    /// Reads the objectList setting of dbFullSql: object names separated by commas, each
    /// optionally schema-qualified and in brackets ([dbo].[t]).
    /// </summary>
    internal static class ObjectNameParser
    {
        internal static IEnumerable<string> Parse(string objectList)
        {
            List<string> names = new List<string>();
            // Empty items between commas are dropped by the split; an item of only spaces becomes
            // empty after Trim and is dropped below.
            foreach (string item in objectList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string name = item.Trim();
                // "].[" marks a bracketed schema: for "[dbo].[t]" it is found at 4, and
                // Substring(6) leaves "[t]"; the last match is used, so only the final part
                // survives.
                int dot = name.LastIndexOf("].[", StringComparison.Ordinal);
                if (dot >= 0)
                {
                    name = name.Substring(dot + 2);
                }
                else if (!name.StartsWith("[", StringComparison.Ordinal) && name.Contains("."))
                {
                    // Unbracketed dotted names keep what follows the last dot: "dbo.t" gives "t".
                    name = name.Substring(name.LastIndexOf('.') + 1);
                }
                if (name.StartsWith("[", StringComparison.Ordinal) && name.EndsWith("]", StringComparison.Ordinal))
                {
                    // Brackets come off and doubled closing brackets are unescaped: "[a]]b]" gives
                    // "a]b".
                    name = name.Substring(1, name.Length - 2).Replace("]]", "]");
                }
                // "[]" becomes empty here and is not added.
                if (name.Length > 0)
                {
                    names.Add(name);
                }
            }
            return names;
        }
    }
}
