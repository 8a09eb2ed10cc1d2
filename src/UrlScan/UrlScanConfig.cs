/*
 * Reads a UrlScan ini file and translates its settings into an XML fragment in the shape of
 * request-filtering configuration. The constructor loads the file once through IniDataReader
 * inside a WOW64 redirection scope; the private members in the parsing region then query the
 * loaded data on every access, each with its own fallback, and are read only by ToXml. ToXml
 * writes one urlScanConfiguration element wrapping requestFiltering, chooses allow or deny lists
 * from the UseAllowVerbs and UseAllowExtensions switches, and leaves out elements and attributes
 * that the given filter version does not support.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using App.Wow64;
using d;
using Delimiters;
using IniData;

namespace UrlScan
{
    // a class for parsing the UrlScan ini file. This class is not exposed publicly.
    internal class UrlScanConfig : IniDataReader
    {
        /// <summary>
        /// Kept so IsValid can recheck the same path after loading.
        /// </summary>
        private string _path;

        // creates a configuration object by loading the ini file at the given path
        internal UrlScanConfig(string path)
        {
            using (Wow64RedirectionScope.CreateRedirectionScope())
            {
                _path = path;
                // Loading happens while the redirection scope is active; the scope covers only
                // this load and ends when LoadFile returns.
                LoadFile(_path, false);
            }
        }
        
        internal override bool IsValid()
        {
            // Valid means only that a file exists at the stored path; its contents are not
            // checked.
            return FileOperations.FileExists(_path);
        }

        #region parsing instance members

        /// <summary>
        /// Each member in this region reads the loaded ini data afresh on every call; the last
        /// argument of GetBoolean, GetInteger and GetString is the fallback, so UseAllowVerbs
        /// defaults to true and UseAllowExtensions to false.
        /// </summary>
        private bool _useAllowVerbs
        {
            get { return GetBoolean("options", "UseAllowVerbs", true); }
        }

        private bool _useAllowExtensions
        {
            get { return GetBoolean("options", "UseAllowExtensions", false); }
        }

        private bool _verifyNormalization
        {
            get { return GetBoolean("options", "VerifyNormalization", true); }
        }

        private bool _allowHighBitCharacters
        {
            get { return GetBoolean("options", "AllowHighBitCharacters", false); }
        }

        private bool _unescapeQueryString
        {
            get { return GetBoolean("options", "UnescapeQueryString", true); }
        }

        /// <summary>
        /// RuleList names the rules; each name is also used as the ini section that the rule
        /// methods below read.
        /// </summary>
        private List<string> _ruleList
        {
            get { return GetListValues("options", "RuleList"); }
        }

        private List<string> _ruleAppliesTo(string ruleName)
        {
            return GetListValues(ruleName, "AppliesTo");
        }

        private bool _ruleScanUrl(string ruleName)
        {
            return GetBoolean(ruleName, "ScanUrl", false);
        }

        private bool _ruleScanAllRaw(string ruleName)
        {
            return GetBoolean(ruleName, "ScanAllRaw", false);
        }

        private bool _ruleScanQueryString(string ruleName)
        {
            return GetBoolean(ruleName, "ScanQueryString", false);
        }

        private List<string> _ruleScanHeaders(string ruleName)
        {
            return GetListValues(ruleName, "ScanHeaders");
        }

        private bool _ruleDenyUnescapedPercent(string ruleName)
        {
            return GetBoolean(ruleName, "DenyUnescapedPercent", false);
        }

        private List<string> _ruleDenyDataSection(string ruleName)
        {
            // DenyDataSection holds the name of yet another section, whose entries become the
            // rule's deny strings; an empty or missing value yields an empty list instead of
            // reading a section with an empty name.
            string matches = GetString(ruleName, "DenyDataSection", String.Empty);
            if (matches.Length > 0)
            {
                return GetEntries(matches);
            }
            else
            {
                return new List<string>();
            }
        }
        
        private int _maxAllowedContentLength 
        {
            // Fallbacks are 30000000 for content length, 260 for URL length and 2048 for query
            // string length.
            get { return GetInteger("RequestLimits", "MaxAllowedContentLength",30000000); }
        }

        private int _maxUrl 
        {
            get { return GetInteger("RequestLimits", "MaxUrl", 260); }
        }

        private int _maxQueryString
        {
            get { return GetInteger("RequestLimits", "MaxQueryString", 2048); }
        }

        /// <summary>
        /// Builds header size limits from RequestLimits entries named
        /// "Max-&lt;header&gt;=&lt;n&gt;": for "Max-Content-Type=100" the key is
        /// "Max-Content-Type", the header name "Content-Type", and the limit is read back through
        /// that key with fallback 0. Entries without the prefix or without '=' are skipped; the
        /// prefix test ignores case but always removes four characters. A new dictionary is built
        /// on each access, and two entries that give the same header name make Add throw.
        /// </summary>
        private Dictionary<string, int> _requestLimitsHeaderLengths
        {
            get
            {
                Dictionary<string, int> hashOfHeaderNamesAndValues = new Dictionary<string, int>();
                List<string> kvPairs = GetEntries("RequestLimits");
                foreach (string kvPair in kvPairs)
                {
                    if (kvPair.StartsWith("Max-", StringComparison.OrdinalIgnoreCase))
                    {
                        int index = kvPair.IndexOf('=');
                        if (index != -1)
                        {
                            string key = kvPair.Substring(0, index);
                            // cut off the "Max-" prefix
                            string headerName = key.Substring(4);

                            int headerValue = GetIntegerOrDefault("RequestLimits", key, 0);
                            hashOfHeaderNamesAndValues.Add(headerName, headerValue);
                        }
                    }
                }
                return hashOfHeaderNamesAndValues;
            }
        }

        /// <summary>
        /// GetEntries takes a section name, so these lists come from whole sections rather than
        /// single keys.
        /// </summary>
        private List<string> _allowVerbs
        {
            get { return GetEntries("AllowVerbs"); }
        }

        private List<string> _denyVerbs
        {
            get { return GetEntries("DenyVerbs"); }
        }

        private List<string> _denyHeaders
        {
            get { return GetEntries("DenyHeaders"); }
        }

        private List<string> _allowExtensions
        {
            get { return GetEntries("AllowExtensions"); }
        }

        private List<string> _denyExtensions
        {
            get { return GetEntries("DenyExtensions"); }
        }

        private List<string> _alwaysAllowedUrls
        {
            get { return GetEntries("AlwaysAllowedUrls"); }
        }

        private List<string> _denyUrlSequences
        {
            get { return GetEntries("DenyUrlSequences"); }
        }

        private List<string> _alwaysAllowedQueryStrings
        {
            get { return GetEntries("AlwaysAllowedQueryStrings"); }
        }

        private List<string> _denyQueryStringSequences
        {
            get { return GetEntries("DenyQueryStringSequences"); }
        }

        #endregion

        // takes a bool and converts it to 'true' or 'false'
        private static string ToTrueFalse(bool value)
        {
            // Lowercase output because XML boolean attributes accept "true" and "false", while
            // bool.ToString would give "True".
            return (value) ? "true" : "false";
        }

        // get a translation of the values in [urlscan] as passed in for the appropriate
        // parts of the web.config format
        internal string ToXml(Version urlAuthFilterVersion)
        {
            StringBuilder xml = new StringBuilder();
            // The writer is disposed at the end of the using block, before the builder is read, so
            // all pending output and closing tags are in the builder when ToString runs.
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                writer.WriteStartElement("urlScanConfiguration");

                    writer.WriteStartElement("requestFiltering");
                    // The flag is inverted: VerifyNormalization, true by default, becomes
                    // allowDoubleEscaping="false".
                    writer.WriteAttributeString("allowDoubleEscaping", ToTrueFalse(!_verifyNormalization));
                    writer.WriteAttributeString("allowHighBitCharacters", ToTrueFalse(_allowHighBitCharacters));

                    // add this attribute only for 3.0 or higher
                    if (urlAuthFilterVersion.Major >= 3)
                    {
                        writer.WriteAttributeString("unescapeQueryString", ToTrueFalse(_unescapeQueryString));
                    }

                        writer.WriteStartElement("fileExtensions");
                        // With UseAllowExtensions true the AllowExtensions entries are written
                        // with allowed="true" and allowUnlisted="false"; with false, the default,
                        // the DenyExtensions entries are written with allowed="false" and
                        // allowUnlisted="true". The other list is never written.
                        bool isWhiteList = (_useAllowExtensions) ? true : false;
                        List<string> fileExtensions = (isWhiteList) ? _allowExtensions : _denyExtensions;
                        writer.WriteAttributeString("allowUnlisted", ToTrueFalse(!isWhiteList)); // note the '!' - this is deny extension or black list
                        
                        // apply to webDAV is hardcoded to true to keep the current behavior.
                        writer.WriteAttributeString("applyToWebDAV__flag_1__", "true");

                            // An empty list still leaves the fileExtensions element with its
                            // attributes but no children.
                            foreach (string item in fileExtensions)
                            {
                                writer.WriteStartElement("add");
                                    writer.WriteAttributeString("fileExtension__key__flag_2__", item);
                                    writer.WriteAttributeString("allowed", ToTrueFalse(isWhiteList));
                                writer.WriteEndElement();
                            }

                        writer.WriteEndElement();

                        writer.WriteStartElement("requestLimits");
                            // Numbers use the invariant culture so the output does not depend on
                            // the machine's number format settings.
                            writer.WriteAttributeString("maxAllowedContentLength", _maxAllowedContentLength.ToString(CultureInfo.InvariantCulture));
                            writer.WriteAttributeString("maxUrl", _maxUrl.ToString(CultureInfo.InvariantCulture));
                            writer.WriteAttributeString("maxQueryString", _maxQueryString.ToString(CultureInfo.InvariantCulture));

                            writer.WriteStartElement("headerLimits");
                            // Each DenyHeaders entry, such as "Translate:", loses its trailing
                            // characters from PathSeparators.ColonChars and becomes an add
                            // element.
                            foreach (string headerDeny in _denyHeaders)
                            {
                                string header = headerDeny.TrimEnd(PathSeparators.ColonChars);
                                writer.WriteStartElement("add");
                                writer.WriteAttributeString("header__key__flag_2__", header);
                                // a size limit of '0' means don't allow this header if found in the request
                                writer.WriteAttributeString("sizeLimit", "0");
                                writer.WriteEndElement();
                            }

                            // Read once into a local because the getter reparses the section on
                            // each access; these entries share the headerLimits element with the
                            // deny entries above, so a header found in both lists gets two add
                            // elements.
                            Dictionary<string, int> headerLengths = _requestLimitsHeaderLengths;
                            foreach (string item in headerLengths.Keys)
                            {
                                writer.WriteStartElement("add");
                                writer.WriteAttributeString("header__key__flag_2__", item);
                                writer.WriteAttributeString("sizeLimit", headerLengths[item].ToString(CultureInfo.InvariantCulture));
                                writer.WriteEndElement();
                            }

                            writer.WriteEndElement();
                            
                        writer.WriteEndElement();

                        writer.WriteStartElement("verbs");
                        // Verbs follow the same allow or deny choice as extensions, but
                        // UseAllowVerbs defaults to true, so without that key the AllowVerbs list
                        // is written.
                        isWhiteList = (_useAllowVerbs) ? true : false;
                        List<string> allVerbs = (isWhiteList) ? _allowVerbs : _denyVerbs;
                        writer.WriteAttributeString("allowUnlisted", ToTrueFalse(!isWhiteList));
                            // apply to webDAV is hardcoded to true to keep the current behavior.
                            writer.WriteAttributeString("applyToWebDAV__flag_1__", "true");

                            foreach (string verb in allVerbs)
                            {
                                writer.WriteStartElement("add");
                                    writer.WriteAttributeString("verb__key__", verb);
                                    writer.WriteAttributeString("allowed", ToTrueFalse(isWhiteList));
                                writer.WriteEndElement();
                            }

                        writer.WriteEndElement();

                        // alwaysAllowedUrls, alwaysAllowedQueryStrings, denyQueryStringSequences
                        // and filteringRules are written only when the major version is 3 or
                        // higher; denyUrlSequences is written for every version.
                        if (urlAuthFilterVersion.Major >= 3)
                        {
                            writer.WriteStartElement("alwaysAllowedUrls");
                            foreach (string url in _alwaysAllowedUrls)
                            {
                                writer.WriteStartElement("add");
                                writer.WriteAttributeString("url__key__flag_2__", url);
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }

                        if (urlAuthFilterVersion.Major >= 3)
                        {
                            writer.WriteStartElement("alwaysAllowedQueryStrings");
                            foreach (string qs in _alwaysAllowedQueryStrings)
                            {
                                writer.WriteStartElement("add");
                                writer.WriteAttributeString("queryString__key__flag_2__", qs);
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }
                        writer.WriteStartElement("denyUrlSequences");
                        foreach (string sequence in _denyUrlSequences)
                        {
                            writer.WriteStartElement("add");
                            writer.WriteAttributeString("sequence__key__flag_2__", sequence);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                        if (urlAuthFilterVersion.Major >= 3)
                        {
                            writer.WriteStartElement("denyQueryStringSequences");
                            foreach (string sequence in _denyQueryStringSequences)
                            {
                                writer.WriteStartElement("add");
                                writer.WriteAttributeString("sequence__key__flag_2__", sequence);
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }
                        if (urlAuthFilterVersion.Major >= 3)
                        {
                            writer.WriteStartElement("filteringRules");
                            // Each rule becomes one filteringRule element whose scan flags,
                            // headers, extensions and deny strings come from the ini section named
                            // after the rule; each scan flag falls back to false.
                            foreach (string ruleName in _ruleList)
                            {
                                writer.WriteStartElement("filteringRule");
                                writer.WriteAttributeString("name__key__flag_2__", ruleName);
                                writer.WriteAttributeString("scanUrl", ToTrueFalse(_ruleScanUrl(ruleName)));
                                writer.WriteAttributeString("scanQueryString", ToTrueFalse(_ruleScanQueryString(ruleName)));
                                writer.WriteAttributeString("scanAllRaw", ToTrueFalse(_ruleScanAllRaw(ruleName)));
                                
                                // denyUnescapedPercent needs 3.1 or later: version 3.0 skips it
                                // while 3.1 and 4.0 write it.
                                if (urlAuthFilterVersion.Major > 3 ||
                                   (urlAuthFilterVersion.Major == 3 && urlAuthFilterVersion.Minor >= 1))
                                {
                                    writer.WriteAttributeString("denyUnescapedPercent", ToTrueFalse(_ruleDenyUnescapedPercent(ruleName)));
                                }

                                writer.WriteStartElement("scanHeaders");
                                foreach (string header in _ruleScanHeaders(ruleName))
                                {
                                    string actualHeader = header;
                                    // Only header names ending in ':' are trimmed, so
                                    // "User-Agent:" becomes "User-Agent" and names without the
                                    // colon pass through as they are.
                                    if (actualHeader.EndsWith(":", StringComparison.OrdinalIgnoreCase))
                                    {
                                        actualHeader = actualHeader.TrimEnd(PathSeparators.ColonChars);
                                    }
                                    writer.WriteStartElement("add");
                                    writer.WriteAttributeString("requestHeader__key__flag_2__", actualHeader);
                                    writer.WriteEndElement();
                                }
                                writer.WriteEndElement();
                                
                                writer.WriteStartElement("appliesTo");
                                foreach (string extension in _ruleAppliesTo(ruleName))
                                {
                                    writer.WriteStartElement("add");
                                    writer.WriteAttributeString("fileExtension__key__flag_2__", extension);
                                    writer.WriteEndElement();
                                }
                                writer.WriteEndElement();

                                writer.WriteStartElement("denyStrings");
                                // Comes back empty when the rule has no DenyDataSection value,
                                // which leaves an empty denyStrings element.
                                foreach (string str in _ruleDenyDataSection(ruleName))
                                {
                                    writer.WriteStartElement("add");
                                    writer.WriteAttributeString("string__key__flag_2__", str);
                                    writer.WriteEndElement();
                                }
                                writer.WriteEndElement();

                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }

                    // Closes requestFiltering and then urlScanConfiguration; the indentation above
                    // mirrors this nesting.
                    writer.WriteEndElement();

                writer.WriteEndElement();
                writer.Flush();
            }
            return xml.ToString();
        }
    }
}
