/*
 * Reads values from sectioned key/value data for subclasses, which must call LoadFile before any
 * getter. LoadFile asks the subclass through IsValid whether loading may go ahead, builds an
 * IniFileReader over the data, and records every section name in m_dicts with a null placeholder.
 * The getters uppercase the names they receive, check m_dicts, and call GetSection, which reads a
 * section from the reader only on first use and then caches it. The typed getters throw
 * InvalidDataException when a stored value does not convert.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using an;
using Delimiters;
using Deployment.IniFiles;
using Deployment.Resources;

namespace IniData
{
    /// <summary>
    /// Abstract base class for readers of sectioned key/value data.
    /// Sections are loaded on first use.
    /// </summary>
    internal abstract class IniDataReader
    {
        /// <summary>
        /// Set only at the end of a successful LoadFile. Every getter except GetSection checks it
        /// through EnsureValid.
        /// </summary>
        private bool m_fValid;
        private IniFileReader m_reader;
        /// <summary>
        /// Maps each section name to its entries, or to null until GetSection reads that section.
        /// It uses the default case-sensitive comparer, so a lookup matches only the exact key that
        /// SectionNames supplied.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> m_dicts;

        abstract internal bool IsValid();

        private void EnsureValid()
        {
            if (!m_fValid)
            {
                throw new InvalidDataException();
            }
        }

        //--------------------------------------------------------------

        protected void LoadFile(string blob, bool isInClearText)
        {
            // The subclass check runs first, so a rejected load throws before any reader is
            // created.
            if (!IsValid())
            {
                throw new InvalidDataException();
            }
            
            m_reader = new IniFileReader(blob, isInClearText);

            // Get the list of section names found in the data.
            // Sections are read when first requested.
            m_dicts = new Dictionary<string, Dictionary<string, string>>();

            // Dictionary.Add throws ArgumentException if SectionNames reports the same name twice.
            foreach (string dictionaryName in m_reader.SectionNames)
            {
                m_dicts.Add(dictionaryName, null);
            }            

            m_fValid = true;
        }

        //--------------------------------------------------------------

        protected bool GetBoolean(string dictionaryName, string valueName, bool defaultValue)
        {
            EnsureValid();

            // The default is turned into the same "1"/"0" form that the check below accepts, so a
            // missing value never fails. Any stored text other than exactly "1" or "0", such as
            // "true", throws.
            string value = this.GetString(dictionaryName, valueName, (defaultValue) ? "1" : "0");

            if (value != "1" && value != "0")
            {
                throw new InvalidDataException(StringFormatter.Format(StringResources.IniFileValueNotValid, valueName, dictionaryName));
            }

            return value == "1";
        }

        //--------------------------------------------------------------

        protected int GetInteger(string dictionaryName, string valueName, int defaultValue)
        {
            EnsureValid();

            int iRes;

            // A missing value parses the invariant-formatted default back. Text that is not
            // numeric or is out of range, such as "3000000000", throws.
            if (!Int32.TryParse(GetString(dictionaryName, valueName, defaultValue.ToString(CultureInfo.InvariantCulture)), out iRes))
            {
                // Value present but is not integer:
                throw new InvalidDataException(StringFormatter.Format(StringResources.IniFileValueNotValid, valueName, dictionaryName));
            }

            return iRes;
        }

        //--------------------------------------------------------------

        protected Dictionary<string, string> GetSection(string dictionaryName, bool ignoreErrors)
        {
            // The indexer throws KeyNotFoundException for a name not in m_dicts, and the name is
            // not uppercased here, so the callers check ContainsKey first. The ignoreErrors flag
            // matters only on the first call for a section; later calls return the cached entries
            // whatever flag is passed.
            Dictionary<string, string> dictRes = m_dicts[dictionaryName];
            if (dictRes == null)
            {
                // Read the requested section:
                dictRes = m_reader.GetSection(dictionaryName, ignoreErrors);

                // A null from the reader is cached as an empty dictionary, so the section is never
                // read again.
                if (dictRes == null)
                {
                    dictRes = new Dictionary<string, string>();
                }

                m_dicts[dictionaryName] = dictRes;
            }

            return dictRes;
        }

        //--------------------------------------------------------------

        /// <summary>
        /// Gets a value by section and value name. If the value is not present,
        /// defaultValue is returned.
        /// </summary>
        protected string GetString(string dictionaryName, string valueName, string defaultValue)
        {
            EnsureValid();

            string result = defaultValue;

            // Uppercasing both names makes lookups case-insensitive, as long as the stored names
            // are uppercase. A missing section or value yields defaultValue, which may be null.
            dictionaryName = dictionaryName.ToUpperInvariant();
            valueName = valueName.ToUpperInvariant();

            if (m_dicts.ContainsKey(dictionaryName))
            {
                Dictionary<string, string> section = GetSection(dictionaryName, false);

                if (section.ContainsKey(valueName))
                {
                    result = section[valueName];
                }
            }

            return result;
        }       

        //--------------------------------------------------------------

        protected int GetIntegerOrDefault(string dictionaryName, string valueName, int defaultValue)
        {
            EnsureValid();

            int result;
            string value = defaultValue.ToString(CultureInfo.InvariantCulture);

            // Only the section name is uppercased here. valueName is looked up as given, so it
            // must match the stored key exactly.
            dictionaryName = dictionaryName.ToUpperInvariant();

            if (m_dicts.ContainsKey(dictionaryName))
            {
                Dictionary<string, string> section = GetSection(dictionaryName, false);

                if (section.ContainsKey(valueName))
                {
                    value = section[valueName];
                }
            }

            // The error message carries the uppercased section name.
            if (!Int32.TryParse(value, out result))
            {
                throw new InvalidDataException(StringFormatter.Format(StringResources.IniFileValueNotValid, valueName, dictionaryName));
            }

            return result;
        }

        //--------------------------------------------------------------

        protected List<string> GetEntries(string dictionaryName)
        {
            EnsureValid();

            List<string> arrRes = new List<string>();

            dictionaryName = dictionaryName.ToUpperInvariant();

            if (m_dicts.ContainsKey(dictionaryName))
            {
                // This read passes ignoreErrors as true, unlike the other getters.
                Dictionary<string, string> dict = GetSection(dictionaryName, true);

                foreach (string keyName in dict.Keys)
                {
                    // Insert the value name and, if present, its value
                    string item = keyName;
                    string keyValue = dict[keyName];

                    // A section holding A=1 and B="" gives the items "A=1" and "B", in the
                    // dictionary's enumeration order.
                    if (keyValue.Length > 0)
                    {
                        item = string.Concat(item, "=", keyValue);
                    }

                    arrRes.Add(item);
                }
            }

            return arrRes;
        }        

        //--------------------------------------------------------------

        protected List<string> GetListValues(string dictionaryName, string valueName)
        {
            EnsureValid();

            List<string> result = new List<string>();

            dictionaryName = dictionaryName.ToUpperInvariant();
            valueName = valueName.ToUpperInvariant();

            if (m_dicts.ContainsKey(dictionaryName))
            {
                Dictionary<string, string> section = GetSection(dictionaryName, false);

                // If the value name does not exist, no value is inserted in the result list.
                if (section.ContainsKey(valueName))
                {
                    // The text is split on PathSeparators.CommaChars. Empty pieces are dropped and
                    // the others are not trimmed.
                    string[] values = section[valueName].Split(PathSeparators.CommaChars, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string item in values)
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }
    }
}
