/*
 * Holds one parameter rule: a kind, a scope regex that picks which sync items it applies to, a
 * match whose meaning depends on the kind (XPath, regex, position triple or binding pattern), and
 * free-form tags. A rule is built from an XML element or from strings, and both paths validate the
 * match for its kind and cache what processing needs. During a sync ApplyTo dispatches on the
 * kind. File kinds copy the item's stream to a temp file and rewrite it by XPath, regex or
 * position. Configuration kinds return a copy of the item with one attribute value replaced. A
 * replacement value of the form path::selector can first be pulled from a local file by
 * PreparePropertyValue.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Diagnostics;
using a;
using an;
using App.Regex;
using Deployment.Resources;
using en;
using et;
using fy;
using Keys;
using ml;
using nb;
using Paths2;
using Providers3;
using Streams;
using SyncEngine;
using RuleKind = Phases.Phase;
using tg;
using ul;
using ur;
using XmlUtilities;
using zg;
using DeploymentException = Microsoft.Web.Deployment.DeploymentException;

namespace SyncRules
{
    /// <summary>
    /// Instances of this class represent a content replacement operation for a sync parameter.
    /// A content replacement can be based on a file, xml document or based on the contents of the destination.
    /// </summary>
    [DebuggerDisplay ("{Kind}, Scope={Scope}, Match={Match}")]
    public partial class SyncRule: IEquatable<SyncRule>
    {
        /// <summary>
        /// Third number of a TextFilePosition match ("a;b;c" gives c), zero or more; passed to
        /// ReplaceAtPosition and left at zero for every other kind.
        /// </summary>
        private int _replacementValueSize;
        /// <summary>
        /// Second number of a TextFilePosition match, at least 1, exposed as ColumnNumber.
        /// </summary>
        private int _skipSize;
        /// <summary>
        /// First number of a TextFilePosition match, at least 1, exposed as LineNumber.
        /// </summary>
        private int _skipCount;
        /// <summary>
        /// The XML constructor rejects a rule whose kind is still Unknown after parsing.
        /// </summary>
        private RuleKind _kind = RuleKind.Unknown;
        /// <summary>
        /// Tested by IsScopeMatch; the string it is tested against differs by kind (item path,
        /// built directory origin, site name or metabase key path). Both the XML and string
        /// constructors refuse to finish without it.
        /// </summary>
        private Regex _scope;
        /// <summary>
        /// Raw match text as given; ProcessBinding treats null as "any binding", and other kinds
        /// require it.
        /// </summary>
        private string _match;
        /// <summary>
        /// Compiled from _match by ValidateValues, only for XmlFile and DeploymentObjectAttribute,
        /// and checked there to select a node set.
        /// </summary>
        private XPathExpression _matchXPath;
        /// <summary>
        /// Never null: ParseTags turns null or empty input into the empty string.
        /// </summary>
        private string _tags = string.Empty;
        /// <summary>
        /// Byte threshold compared to stream lengths: larger text files are rewritten line by line,
        /// and larger value files are not read whole.
        /// </summary>
        private const long c_maxMemoryLoadSize = 1048576; //1MB

        /// <summary>
        /// Reads the rule from the attributes of one element; origin is handed to every
        /// ConfigFormatException raised here so the error can point at where the element came from.
        /// </summary>
        internal SyncRule(XPathNavigator currentElement, string origin)
        {
            // Parse the xml
            bool haveValidAttribute = currentElement.MoveToFirstAttribute();
            while (haveValidAttribute)
            {
                // "type" and "kind" are synonyms; if both appear, the one read last wins. A
                // DeploymentException from ParseKind is rewrapped with the element and origin.
                if (currentElement.Name == "type" ||
                    currentElement.Name == "kind")
                {
                    try
                    {
                        _kind = ParseKind(currentElement.Value);
                    }
                    catch (DeploymentException de)
                    {
                        throw new ConfigFormatException(currentElement, origin, de);
                    }
                }
                else if (currentElement.Name == "scope")
                {
                    // Compiled right away; any exception RegexHelper raises here is not wrapped in
                    // ConfigFormatException.
                    _scope = RegexHelper.CreateRegex(currentElement.Value);
                }
                else if (currentElement.Name == "match")
                {
                    // Only stored here: whether it suits the kind can be judged only after all
                    // attributes are read, because kind may come after match.
                    _match = currentElement.Value;
                }
                else if (currentElement.Name == "tags")
                {
                    ParseTags(currentElement.Value);
                }
                else
                {
                    // Any attribute name other than the four above rejects the whole element.
                    throw new ConfigFormatException(currentElement, origin, StringResources.UnexpectedElement, currentElement.Name);
                }

                haveValidAttribute = currentElement.MoveToNextAttribute();
            }

            // Moves back from the last attribute to the owning element, so the errors below are
            // reported against the element rather than one attribute.
            currentElement.MoveToParent();

            // Scope is mandatory; IsScopeMatch has nothing to test without it.
            if (_scope == null)
            {
                throw new DeploymentException(StringResources.ExpectingMatchRegEx, "scope");
            }

            // Runs after the loop so kind and match are both known whatever order the attributes
            // came in.
            try
            {
                ValidateValues();
            }
            catch (DeploymentException d)
            {
                // ValidateValues validates the content of the parsed elements.
                // Errors are not reported at parse time by the it and so added
                // with the origin.
                throw new ConfigFormatException(currentElement, origin, d);
            }

            // Since we always need a kind when we enumerate the object
            // we should validate now to avoid a delayed failure that
            // might end up costing the app user time as to pick-up the error.
            if (_kind == RuleKind.Unknown)
            {
                throw new ConfigFormatException(currentElement, origin, StringResources.ExpectingAttribute, "kind");
            }
        }

        /// <summary>
        /// Copies every parsed field, including the position numbers and compiled XPath, so the
        /// copy needs no revalidation; the Regex and XPathExpression objects are shared by
        /// reference, not rebuilt.
        /// </summary>
        internal SyncRule(SyncRule sourceEntry)
        {
            _skipCount = sourceEntry._skipCount;
            _skipSize = sourceEntry._skipSize;
            _replacementValueSize = sourceEntry._replacementValueSize;
            _kind = sourceEntry._kind;
            _scope = sourceEntry._scope;
            _match = sourceEntry._match;
            _matchXPath = sourceEntry._matchXPath;
            _tags = sourceEntry._tags;
        }

        /// <summary>
        /// Initializes an instance of the content parameter for a sync.
        /// </summary>
        /// <param name="kindString">Where type of this parameter</param>
        /// <param name="scope">Where to perform the text substitution.</param>
        /// <param name="match">Regex, XPath or position rule.</param>
        /// <param name="tags">Custom string that the provider entity needs on this parameter entry.</param>
        public SyncRule(string kindString, string scope, string match, string tags): this (ParseKind(kindString), scope, match, tags)
        {
        }

        /// <summary>
        /// Initializes an instance of the content parameter for a sync.
        /// </summary>
        /// <param name="kind">Type of this parameter.</param>
        /// <param name="scope">Where to perform the text substitution.</param>
        /// <param name="match">Regex, XPath or position rule.</param>
        /// <param name="tags">Custom string that the provider entity needs on this parameter entry.</param>
        public SyncRule(RuleKind kind, string scope, string match, string tags)
        {
            _kind = kind;
            // Scope is checked before compiling so the error names the missing scope instead of
            // failing inside RegexHelper.
            if (String.IsNullOrEmpty (scope))
            {
                throw new DeploymentException(StringResources.ExpectingMatchRegEx, "scope");
            }

            _scope = RegexHelper.CreateRegex(scope);
            _match = match;
            // Needs _kind and _match set above; it also fills the position fields or the compiled
            // XPath for the kinds that use them, before tags are stored.
            ValidateValues();
            ParseTags(tags);
        }

        private void ParseTags(string tags)
        {
            // Null and empty both end as string.Empty, so Tags, Equals and WriteXml never see
            // null.
            if (!String.IsNullOrEmpty(tags))
            {
                _tags = tags;
                return;
            }

            _tags = string.Empty;
        }

        private static RuleKind ParseKind(string kindString)
        {
            // Empty or null text raises ArgumentNullException, not the DeploymentException used
            // for bad names.
            if (String.IsNullOrEmpty(kindString))
            {
                throw new ArgumentNullException("kind");
            }

            RuleKind kind;
            try
            {
                // Case-insensitive, so "xmlfile" and "XmlFile" both give XmlFile.
                kind = (RuleKind)Enum.Parse(typeof(RuleKind), kindString, true);
            }
            catch(ArgumentException e)
            {
                // An unrecognized name becomes a DeploymentException whose message lists the valid
                // kind names.
                throw new DeploymentException(e, StringResources.UnknownParameterEntryKind, GetOutOfRangeString());
            }

            if (kind == RuleKind.Unknown)
            {
                // Treat Unknown (not specified) attribute value as if its value was incorrect
                throw new DeploymentException(StringResources.UnknownParameterEntryKind, GetOutOfRangeString());
            }
            return kind;
        }
        private void ValidateValues()
        {
            // Checks _match against what the current kind needs and caches the parsed result; the
            // first problem throws DeploymentException.
            switch (_kind)
            {
                case RuleKind.XmlFile:
                case RuleKind.DeploymentObjectAttribute:
                    // XPath kinds need a match; compiling it here both checks the syntax and keeps
                    // the expression for ApplyTo and ProcessOnXmlContents.
                    if (String.IsNullOrEmpty(_match))
                    {
                        throw new DeploymentException(StringResources.ExpectingMatchXPath);
                    }
                    try
                    {
                        _matchXPath = XPathExpression.Compile(_match);
                    }
                    catch (XPathException e)
                    {
                        throw new DeploymentException(e,
                            StringResources.InvalidXPath,
                            _match,
                            "match"
                            );
                    }
                    // Only allow expressions that select node sets
                    if (_matchXPath.ReturnType != XPathResultType.NodeSet)
                    {
                        // For example "//add/@value" selects a node set and passes, while
                        // "count(//add)" returns a number and is rejected.
                        throw new DeploymentException(StringResources.UnexpectedReturnType, _match);
                    }
                    break;
                case RuleKind.TextFile:
                    if (String.IsNullOrEmpty(_match))
                    {
                        throw new DeploymentException(StringResources.ExpectingMatchRegEx, "match");
                    }
                    // Built only to prove the pattern compiles; the Regex is discarded, and
                    // ProcessOnTextContents builds it again from _match.
                    RegexHelper.CreateRegex(_match);
                    break;
                case RuleKind.TextFilePosition:
                    // The triple is parsed straight into the three fields that LineNumber,
                    // ColumnNumber and ReplaceAtPosition read later.
                    if (!TryParseRule (_match, out _skipCount, out _skipSize, out _replacementValueSize))
                    {
                        throw new DeploymentException(StringResources.InvalidTestFilePositionalFormat);
                    }
                    break;
                case RuleKind.Unknown:
                // ProviderPath, Binding and any other kind get no check here, so their match may
                // be null.
                default:
                    break;
            }
        }

        /// <summary>
        /// Parses "skipCount;skipSize;replacementValueSize" with optional spaces around each
        /// number: " 3 ; 10 ;5 " gives 3, 10 and 5. All outputs are set to zero first so every
        /// return path leaves them assigned.
        /// </summary>
        private static bool TryParseRule(string rule, out int skipCount, out int skipSize, out int replacementValueSize)
        {
            skipCount = 0;
            skipSize = 0;
            replacementValueSize = 0;
            
            System.Text.RegularExpressions.Match match = null;

            // Match must specify three integers separated by semicollumns.
            if (String.IsNullOrEmpty(rule))
            {
                return false;
            }
            
            // Digits only, so no sign or decimal point reaches the parse; group 0 is the whole
            // match plus three captures, hence four groups.
            match = Regex.Match(rule, @"^\s*(\d+)\s*;\s*(\d+)\s*;\s*(\d+)\s*$");

            if (null == match || !match.Success || match.Groups.Count != 4)
            {
                return false;
            }

            // int.TryParse still fails on a digit run too long for an int, such as "99999999999",
            // so overflow returns false instead of throwing.
            if (!int.TryParse(match.Groups[1].Value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out skipCount)
            || !int.TryParse(match.Groups[2].Value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out skipSize)
            || !int.TryParse(match.Groups[3].Value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out replacementValueSize))
            {
                return false;
            }

            // Finally, the values must be within valid ranges.
            if (skipCount < 1 || skipSize < 1 || replacementValueSize < 0)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Checks if the given value would match to this entry set
        /// </summary>
        /// <param name="source">Source string to see if sync parameter entry matches it</param>
        /// <returns>true if the value matches, false otherwise.</returns>
        internal bool IsScopeMatch(string source)
        {
            // Shared by all kinds; each caller picks the string to test, such as the item path for
            // file kinds or the site name for bindings.
            return _scope.IsMatch(source);
        }

        /// <summary>
        /// Applies the rule to one item and returns whether it claimed it; destinationObject is the
        /// rewritten item when it did and null whenever it returns false, and warningText and
        /// traceText carry non-fatal notes from file processing.
        /// </summary>
        internal bool ApplyTo(SyncContext context, SyncItem sourceObject, string replacementValue, out SyncItem destinationObject, out string warningText, out string traceText)
        {
            bool processed = false;
            destinationObject = null;
            warningText = null;
            traceText = null;

            if (_kind == RuleKind.XmlFile ||
                _kind == RuleKind.TextFile ||
                _kind == RuleKind.TextFilePosition)
            {
                // File-content kinds only touch items whose provider is parameterizable and whose
                // path is in scope; all other items return false.
                if (sourceObject.Provider.IsParameterizable && IsScopeMatch(sourceObject.Path))
                {
                    // An item without a stream cannot be rewritten here. It is wrapped in a
                    // FallbackProvider, or reused as is if already one so wrappers do not nest.
                    // The change is handed to the context, and the item still counts as processed.
                    if (!sourceObject.HasStream)
                    {
                        if (sourceObject.Provider is FallbackProvider)
                        {
                            destinationObject = sourceObject;
                        }
                        else
                        {
                            destinationObject = WrapElement(sourceObject, null);
                        }

                        context.ApplyChange(new ProviderLocation(destinationObject, 0));

                        processed = true;
                    }
                    else
                    {
                        // From here the item counts as processed even if nothing matches; that
                        // case is reported through warningText instead.
                        processed = true;

                        // contentFile receives a raw copy of the source stream; replacedFile is
                        // the output for text kinds, while the XML path rewrites contentFile
                        // itself.
                        TempFile contentFile = TempFile.Create(".params", sourceObject.Context);
                        TempFile replacedFile = TempFile.Create(".params", sourceObject.Context);

                        Stream sourceStream = sourceObject.GetStream();
                        try
                        {
                            Stream destinationStream = contentFile.GetWriteStream();
                            try
                            {
                                // A limited copy is used when an XmlFile rule has a parameter-file
                                // limit or any rule has a content limit; a limit of zero counts as
                                // unset.
                                if (_kind == RuleKind.XmlFile && ConnectionLimits.MaxParameterFileSize > 0 || ConnectionLimits.MaxContentSize > 0)
                                {
                                    uint byteTransferCount;

                                    // For XmlFile with both limits set the smaller wins:
                                    // MaxParameterFileSize 10 MB and MaxContentSize 4 MB give 4
                                    // MB. With only the parameter limit it is used alone; other
                                    // kinds use the content limit.
                                    if (_kind == RuleKind.XmlFile && ConnectionLimits.MaxParameterFileSize > 0)
                                    {
                                        if (ConnectionLimits.MaxContentSize > 0)
                                        {
                                            if (ConnectionLimits.MaxParameterFileSize >= ConnectionLimits.MaxContentSize)
                                            {
                                                byteTransferCount = ConnectionLimits.MaxContentSize;
                                            }
                                            else
                                            {
                                                byteTransferCount = ConnectionLimits.MaxParameterFileSize;
                                            }
                                        }
                                        else
                                        {
                                            byteTransferCount = ConnectionLimits.MaxParameterFileSize;
                                        }
                                    }
                                    else
                                    {
                                        byteTransferCount = ConnectionLimits.MaxContentSize;
                                    }

                                    uint transferred = 0;
                                    // A false result is reported as LimitExceeded with the item
                                    // path in the message.
                                    if (!StreamHelper.CopyStreamLimited(sourceStream, destinationStream, ref transferred, byteTransferCount))
                                    {
                                        string limitText = StringFormatter.Format(StringResources.ParameterizationFileTooLarge, sourceObject.Path);
                                        throw new DeployException(KeyCode.LimitExceeded, limitText, limitText);
                                    }
                                }
                                else
                                {
                                    StreamHelper.CopyStream(sourceStream, destinationStream);
                                }
                            }
                            finally
                            {
                                if (null != destinationStream)
                                {
                                    destinationStream.Dispose();
                                }
                            }
                        }
                        finally
                        {
                            if (null != sourceStream)
                            {
                                sourceStream.Dispose();
                            }
                        }

                        // Both streams are closed by now, so contentFile is complete before it is
                        // reopened for reading.
                        if (_kind == RuleKind.XmlFile)
                        {
                            destinationObject = ProcessOnXmlContents(sourceObject, replacementValue, contentFile, out warningText, out traceText);
                        }
                        else
                        {
                            destinationObject = ProcessOnTextContents(sourceObject, replacementValue, contentFile, replacedFile, out warningText, out traceText);
                        }
                    }
                }
            }
            else if (_kind == RuleKind.DeploymentObjectAttribute)
            {
                // An object matched by its key alone (a configuration element) has no path below
                // its sync's root: the scope reads its path in its store, its key (empty for an
                // element that has none).
                if (IsScopeMatch(sourceObject.Path ?? sourceObject.ProviderPath ?? string.Empty))
                {
                    // Selects with the compiled XPath on the item's own navigator; only attribute
                    // nodes whose underlying object is this same item count, so nodes belonging to
                    // any other object are ignored.
                    XPathNodeIterator xpathNodeIterator = sourceObject.CreateNavigator().Select(_matchXPath);

                    while (xpathNodeIterator.MoveNext())
                    {
                        XPathNavigator item = xpathNodeIterator.Current;
                        if (item.NodeType == XPathNodeType.Attribute && Object.Equals(item.UnderlyingObject, sourceObject))
                        {
                            processed = true;

                            ConfigAttribute attribute = sourceObject.Attributes[item.LocalName];

                            // The new attribute keeps the original name and kind and swaps only
                            // the value; WithAttribute builds the result from sourceObject.
                            destinationObject = sourceObject.WithAttribute(new AttributeData(attribute.Name, replacementValue, attribute.Kind));
                        }
                    }
                }
            }
            else if (_kind == RuleKind.ProviderPath)
            {
                // ProviderPath and Binding rules work on configuration items, not file content;
                // each helper sets both the flag and the new item.
                processed = ProcessVirtualDir(sourceObject, out destinationObject, replacementValue);
            }
            else if (_kind == RuleKind.Binding)
            {
                processed = ProcessBinding(sourceObject, out destinationObject, replacementValue);
            }

            // Any other kind, including Unknown, leaves the item unprocessed.
            return processed;
        }

        /// <summary>
        /// Resolves a value of the form "file::selector". If the part before "::" is an existing
        /// rooted path, the result is the file's whole text (no selector, at most 1 MB), the first
        /// XPath hit (isXml) or group 1 of the first matching line (text). Otherwise the value
        /// comes back unchanged.
        /// </summary>
        private string PreparePropertyValue(
            string replacementValue, 
            bool isXml, 
            out bool? retrievedFromFile, 
            out string branding, 
            out string propertyName)
        {
            string result = replacementValue;
            // Null means the value was not a file reference, false means the file existed but
            // nothing was taken, and true means the result came from the file; callers turn this
            // into trace text.
            retrievedFromFile = null;

            // The output is:
            // file name (if the value refers to a file)
            // expression selecting the value within the file (if necessary)
            branding = null;
            propertyName = null;

            if (!String.IsNullOrEmpty(replacementValue) && replacementValue.Contains("::"))
            {
                // Empty pieces are dropped: "C:\v.xml::" splits to one piece, so the whole file is
                // used, and "C:\v.xml::/a/@b" splits to two.
                string[] splitValue = replacementValue.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                if (splitValue.Length > 0)
                {
                    branding = splitValue[0].Trim();
                    // Only a rooted path that exists is opened; a relative or missing path leaves
                    // the value as typed, with retrievedFromFile still null.
                    if (!String.IsNullOrEmpty(branding) && PathHelper.IsRootedSafe(branding))
                    {
                        if (File.Exists(branding))
                        {
                            retrievedFromFile = false;

                            StreamReader branding_reader = new StreamReader(branding);
                            try
                            {
                                // second parameter (if empty) indicates the whole file's contents are to be taken as the value
                                propertyName = (splitValue.Length == 2) ? splitValue[1].Trim() : string.Empty;
                                // Three or more pieces also give an empty selector, since only
                                // exactly two pieces are read as file and selector.
                                if (String.IsNullOrEmpty(propertyName))
                                {
                                    // Files too large to be loaded into memory keep the original value
                                    if (branding_reader.BaseStream.Length <= c_maxMemoryLoadSize)
                                    {
                                        result = branding_reader.ReadToEnd();
                                        retrievedFromFile = true;
                                    }
                                }
                                else
                                {
                                    string rvalue;
                                    if (isXml)
                                    {
                                        rvalue = PreparePropertyValueXPath(branding, propertyName, branding_reader);
                                    }
                                    else
                                    {
                                        rvalue = PreparePropertyValueRegEx(propertyName, branding_reader);
                                    }

                                    // A selector that finds nothing returns null, so the original
                                    // value is kept and retrievedFromFile stays false.
                                    if (rvalue != null)
                                    {
                                        result = rvalue;
                                        retrievedFromFile = true;
                                    }
                                }
                            }
                            finally
                            {
                                if (null != branding_reader)
                                {
                                    branding_reader.Dispose();
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Scans the file one line at a time and returns group 1 of the first matching line,
        /// trimmed, or null if no line matches; a pattern that spans lines cannot match. With
        /// "name=(.*)" and the line "name= site ", the result is "site".
        /// </summary>
        private static string PreparePropertyValueRegEx(string propertyName, StreamReader branding_reader)
        {
            string rvalue = null;
            Regex sourceRegEx = new Regex(propertyName);

            while (!branding_reader.EndOfStream)
            {
                string line = branding_reader.ReadLine();
                if (sourceRegEx.IsMatch(line))
                {
                    System.Text.RegularExpressions.Match sourceMatch = sourceRegEx.Match(line);
                    if (sourceMatch.Success)
                    {
                        rvalue = sourceMatch.Groups[1].Value.Trim();

                        break;
                    }
                }
            }
            return rvalue;
        }

        /// <summary>
        /// Loads the value file as XML and returns the first node the selector picks: an
        /// attribute's value, or the full markup of any other node; null when nothing matches.
        /// </summary>
        private static string PreparePropertyValueXPath(string branding, string propertyName, StreamReader branding_reader)
        {
            string rvalue = null;
            XmlReader reader = null;
            try
            {
                // When the parameter-file limit is set, a larger file fails with LimitExceeded
                // before any parsing.
                if (ConnectionLimits.MaxParameterFileSize > 0 &&
                    branding_reader.BaseStream.Length > ConnectionLimits.MaxParameterFileSize)
                {
                    string warningText = StringFormatter.Format(StringResources.ParameterizationFileTooLarge, branding);
                    throw new DeployException(KeyCode.LimitExceeded, warningText, warningText);
                }

                // The reader uses XmlHelper's settings and the document's resolver is cleared, so
                // loading does not fetch external resources.
                reader = XmlReader.Create(branding_reader, XmlHelper.CreateSafeReaderSettings());

                XmlDocument sourceDocument = new XmlDocument();
                sourceDocument.XmlResolver = null;

                sourceDocument.Load(reader);

                XPathNavigator sourceNavigator = sourceDocument.CreateNavigator();

                // Selection starts at the root element, and the namespace manager is built from
                // the navigator at that position.
                sourceNavigator.MoveToFollowing(XPathNodeType.Element);

                // Compiling first makes a malformed selector throw XPathException; only the
                // expression text is then passed to Select with the namespace manager.
                XPathExpression matchExpression = XPathExpression.Compile(propertyName);
                XPathNodeIterator nodeIterator = sourceNavigator.Select(matchExpression.Expression, XmlHelper.CreateNamespaceManager(sourceNavigator));

                if (nodeIterator.MoveNext())
                {
                    XmlNode currentNode = (XmlNode)nodeIterator.Current.UnderlyingObject;
                    if (currentNode.NodeType == XmlNodeType.Attribute)
                    {
                        rvalue = currentNode.Value;
                    }
                    else
                    {
                        rvalue = currentNode.OuterXml;
                    }
                }
            }
            finally
            {
                if (null != reader)
                {
                    reader.Dispose();
                }
            }

            return rvalue;
        }

        /// <summary>
        /// Reads one line including its '\n', so writing the lines back keeps the original endings:
        /// "a\r\nb" yields "a\r\n", then "b". A final line without '\n' ends at end of stream.
        /// </summary>
        private string ReadLineBySize(StreamReader source)
        {
            StringBuilder result = new StringBuilder();
            int nextChar = -1;
            while (!source.EndOfStream)
            {
                nextChar = source.Read();
                if (nextChar == -1)
                {
                    break;
                }

                char convertChar = Convert.ToChar(nextChar);
                result.Append(convertChar);
                if (convertChar == '\n')
                {
                    break;
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Rewrites contentFile into replacedFile, either at a fixed position or by regex, and
        /// returns an item backed by replacedFile. The value is first resolved through
        /// PreparePropertyValue in text mode.
        /// </summary>
        private SyncItem ProcessOnTextContents(SyncItem sourceObject, string replacementValue, TempFile contentFile, TempFile replacedFile, out string warningText, out string traceText)
        {
            warningText = null;
            traceText = null;

            bool? retrievedFromFile;
            string branding;
            string propertyName;
            replacementValue = PreparePropertyValue(replacementValue, false, out retrievedFromFile, out branding, out propertyName);

            StreamWriter destinationWriter = new StreamWriter(replacedFile.GetWriteStream());
            try
            {
                StreamReader sourceReader = new StreamReader(contentFile.GetFileReadStream());
                try
                {
                    if (_kind == RuleKind.TextFilePosition)
                    {
                        // LineNumber and ColumnNumber are the first two numbers of the position
                        // triple, and _replacementValueSize is the third.
                        ReplaceAtPosition(sourceReader, destinationWriter, LineNumber, ColumnNumber, replacementValue, _replacementValueSize);
                    }
                    else
                    {
                        long replaceBytesInMemory = 0;
                        bool replaced = false;
                        bool processedByLine = false;
                        Regex matchRegex = RegexHelper.CreateRegex(_match);
                        // Match.Result treats '$' as a substitution marker, so each '$' is doubled
                        // to keep it literal: "pa$1" becomes "pa$$1" and is written as "pa$1".
                        string escapedReplaceString = replacementValue.Replace("$", "$$");
                        MatchEvaluator evaluator = delegate (System.Text.RegularExpressions.Match found)
                        {
                            // Adds two bytes per character of the escaped text for every match.
                            // With a 6-character value and MaxReplacementDataSize 100, eight
                            // matches total 96 and the ninth reaches 108, which throws
                            // LimitExceeded.
                            replaceBytesInMemory += escapedReplaceString.Length * 2;
                            if (ConnectionLimits.MaxReplacementDataSize > 0 && replaceBytesInMemory > ConnectionLimits.MaxReplacementDataSize)
                            {
                                string limitText = StringFormatter.Format(StringResources.ParameterizationReplacementDataTooLarge, sourceObject.Path);
                                throw new DeployException(KeyCode.LimitExceeded, limitText, limitText);
                            }
                            return found.Result(escapedReplaceString);
                        };

                        // Large files are processed line by line
                        if (sourceReader.BaseStream.Length > c_maxMemoryLoadSize)
                        {
                            processedByLine = true;
                            while (!sourceReader.EndOfStream)
                            {
                                string line = ReadLineBySize(sourceReader);
                                string replacedLine = matchRegex.Replace(line, evaluator);
                                // A replacement counts only if it changes the text under ordinal
                                // comparison; replacing "80" with "80" reports nothing replaced.
                                if (!replaced && !line.Equals(replacedLine, StringComparison.Ordinal))
                                {
                                    replaced = true;
                                }
                                destinationWriter.Write(replacedLine);
                            }
                        }
                        else
                        {
                            string contents = sourceReader.ReadToEnd();
                            string replacedContents = matchRegex.Replace(contents, evaluator);
                            if (!string.Equals(contents, replacedContents, StringComparison.Ordinal))
                            {
                                replaced = true;
                            }
                            destinationWriter.Write(replacedContents);
                        }

                        // No change at all gives only a warning, not an error; the output file is
                        // still written and returned.
                        if (!replaced)
                        {
                            if (processedByLine)
                            {
                                warningText = StringFormatter.Format(StringResources.CannotUseMultilineRegexForTextFile, _match, _kind, c_maxMemoryLoadSize);
                            }
                            else
                            {
                                warningText = StringFormatter.Format(StringResources.ParameterEntryNotApplicableHere, _match, _kind);
                            }
                        }

                        // Trace text is produced only when the value was a file reference, and
                        // only on the regex path.
                        if (retrievedFromFile.HasValue)
                        {
                            string traceFormat = retrievedFromFile.Value ? StringResources.RetreivedParameterValueFromFile : StringResources.FailedToRetreiveParameterValueFromFile;
                            traceText = StringFormatter.Format(traceFormat, propertyName, branding);
                        }
                    }
                }
                finally
                {
                    if (null != sourceReader)
                    {
                        sourceReader.Dispose();
                    }
                }
            }
            finally
            {
                if (null != destinationWriter)
                {
                    destinationWriter.Dispose();
                }
            }

            // The writer and reader are both closed before replacedFile is wrapped, so its content
            // is complete.
            return WrapElement(sourceObject, replacedFile);
        }

        /// <summary>
        /// Creates the new item under the same parent. With no content file it uses a
        /// FallbackProvider over the source item; otherwise a FileContentProvider serves the temp
        /// file.
        /// </summary>
        internal static SyncItem WrapElement(SyncItem sourceObject, TempFile contentFile)
        {
            if (contentFile == null)
            {
                return SyncItem.Create(new FallbackProvider(sourceObject), sourceObject.Parent);
            }

            return SyncItem.Create(new FileContentProvider(sourceObject, contentFile), sourceObject.Parent);
        }

        /// <summary>
        /// Loads contentFile as XML, applies the value to every node _matchXPath selects, saves the
        /// result over contentFile and returns an item backed by it. Failures of the four exception
        /// types caught below become a warning. The item is still returned over contentFile, which
        /// holds the raw copy if the failure came before saving.
        /// </summary>
        private SyncItem ProcessOnXmlContents(SyncItem sourceObject, string replacementValue, TempFile contentFile, out string warningText, out string traceText)
        {
            SyncItem destinationObject;
            traceText = null;
            warningText = null;

            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                // Whitespace is preserved so the saved file keeps its layout apart from the
                // replaced nodes.
                xmlDocument.PreserveWhitespace = true;

                Stream sourceStream = contentFile.GetFileReadStream();
                try
                {
                    XmlReader xmlReader = XmlReader.Create(sourceStream, XmlHelper.CreateSafeReaderSettings());
                    try
                    {
                        long replacementSize = 0;
                        long replacedSize = 0;
                        bool? retrievedFromFile;
                        string branding;
                        string propertyName;
                        // The value is resolved before loading so its size is known;
                        // replacementSize counts two bytes per character, so "abc" counts as 6.
                        replacementValue = PreparePropertyValue(replacementValue, true, out retrievedFromFile, out branding, out propertyName);
                        replacementSize = replacementValue.Length * 2;

                        xmlDocument.Load(xmlReader);

                        XPathNavigator scanner = xmlDocument.CreateNavigator();
                        scanner.MoveToFollowing(XPathNodeType.Element);

                        // As in PreparePropertyValueXPath, selection starts from the root element
                        // with a namespace manager built from it.
                        XPathNodeIterator iterator = scanner.Select(_matchXPath.Expression, XmlHelper.CreateNamespaceManager(scanner));
                        bool nodesFound = false;
                        if (iterator.MoveNext())
                        {
                            nodesFound = true;
                            XmlNode currentNode = (XmlNode)iterator.Current.UnderlyingObject;
                            XPathNavigator replacementNav = null;
                            bool xmlReplacement = false;
                            string rootName;
                            // A value from which a root element name can be read is loaded into
                            // its own document and inserted as nodes rather than text.
                            bool isXmlValue = XmlHelper.TryGetRootElementName(replacementValue, out rootName);
                            if (isXmlValue)
                            {
                                StringReader memReader = new StringReader(replacementValue);
                                try
                                {
                                    XmlReader replacementXmlReader = XmlReader.Create(memReader, XmlHelper.CreateSafeReaderSettings());
                                    try
                                    {
                                        XmlDocument replacementDocument = new XmlDocument();
                                        replacementDocument.XmlResolver = null;
                                        replacementDocument.Load(replacementXmlReader);

                                        replacementNav = replacementDocument.CreateNavigator();
                                        replacementNav.MoveToFollowing(XPathNodeType.Element);

                                        // the node being replaced is another node of the same type - node replacement
                                        xmlReplacement = String.Equals(currentNode.Name, rootName, StringComparison.OrdinalIgnoreCase);
                                    }
                                    finally
                                    {
                                        if (null != replacementXmlReader)
                                        {
                                            replacementXmlReader.Dispose();
                                        }
                                    }
                                }
                                finally
                                {
                                    if (null != memReader)
                                    {
                                        memReader.Dispose();
                                    }
                                }
                            }

                            bool hasMoreNodes = false;

                            do
                            {
                                // Checked before each node against the total so far plus one more
                                // copy. With replacementSize 40 and MaxReplacementDataSize 100,
                                // the first two nodes bring the total to 80, and the third would
                                // reach 120 and throws.
                                if (ConnectionLimits.MaxReplacementDataSize > 0 &&
                                    replacedSize + replacementSize > ConnectionLimits.MaxReplacementDataSize)
                                {
                                    string limitText = StringFormatter.Format(StringResources.ParameterizationReplacementDataTooLarge, sourceObject.Path);
                                    throw new DeployException(KeyCode.LimitExceeded, limitText, limitText);
                                }

                                XPathNavigator currentNav = iterator.Current;

                                // A plain value goes in as text when the first matched node is an
                                // attribute or text node; otherwise an empty value deletes the
                                // node, and a non-empty one only sets a warning.
                                if (!isXmlValue)
                                {
                                    if (currentNode.NodeType == XmlNodeType.Attribute ||
                                        currentNode.NodeType == XmlNodeType.Text)
                                    {
                                        replacedSize += replacementSize;

                                        // A node to update. Set the node value.
                                        ((XmlNode)currentNav.UnderlyingObject).Value = replacementValue;
                                    }
                                    else if (String.IsNullOrEmpty(replacementValue))
                                    {
                                        // if the replacement is an empty string - delete the node
                                        currentNav.DeleteSelf();
                                    }
                                    else if (currentNode.NodeType == XmlNodeType.Element)
                                    {
                                        warningText = StringFormatter.Format(StringResources.FailedToAddInvalidXMLToElement, replacementValue, currentNav.Name);
                                    }
                                }
                                else
                                {
                                    replacedSize += replacementSize;

                                    if (xmlReplacement)
                                    {
                                        // When the value's root has the same name as the matched
                                        // node, that node is replaced as a whole, for example an
                                        // <add> match with an "<add .../>" value.
                                        currentNav.ReplaceSelf(replacementNav);
                                    }
                                    else
                                    {
                                        // the replacement is added as the first child of the matched node
                                        XPathNavigator parentNav = currentNav.Clone();
                                        // The iterator is advanced before the tree changes;
                                        // continue then jumps to the while test with that result,
                                        // skipping the MoveNext at the bottom.
                                        hasMoreNodes = iterator.MoveNext();
                                        parentNav.PrependChild(replacementNav);
                                        continue;
                                    }
                                }

                                hasMoreNodes = iterator.MoveNext();
                            } while (hasMoreNodes);
                        }

                        // Zero matches is only a warning; the document is still saved and
                        // returned.
                        if (nodesFound == false)
                        {
                            warningText = StringFormatter.Format(StringResources.ParameterEntryNotApplicableHere, _match, _kind);
                        }

                        if (retrievedFromFile.HasValue)
                        {
                            string traceFormat = retrievedFromFile.Value ? StringResources.RetreivedParameterValueFromFile : StringResources.FailedToRetreiveParameterValueFromFile;
                            traceText = StringFormatter.Format(traceFormat, propertyName, branding);
                        }
                    }
                    finally
                    {
                        if (xmlReader != null)
                        {
                            xmlReader.Dispose();
                        }
                    }
                }
                finally
                {
                    if (sourceStream != null)
                    {
                        sourceStream.Dispose();
                    }
                }

                // The modified document overwrites contentFile, so XML needs no second temp file.
                Stream destinationStream = contentFile.GetWriteStream();
                try
                {
                    xmlDocument.Save(destinationStream);
                }
                finally
                {
                    if (null != destinationStream)
                    {
                        destinationStream.Dispose();
                    }
                }

                destinationObject = WrapElement(sourceObject, contentFile);
            }
            catch (Exception e)
            {
                // These types come from loading, selection or node edits and become a warning,
                // with the item still wrapped around contentFile; every other exception propagates
                // unchanged.
                if ((e is XmlException) ||
                    (e is ArgumentException) ||
                    (e is InvalidOperationException) ||
                    (e is XPathException))
                {
                    warningText = e.Message;
                    destinationObject = WrapElement(sourceObject, contentFile);
                }
                else
                {
                    throw;
                }
            }

            return destinationObject;
        }

        /// <summary>
        /// Lists every kind name except Unknown, joined with ", " in the order Enum.GetNames
        /// returns them, for the unknown-kind error message.
        /// </summary>
        private static string GetOutOfRangeString()
        {
            string[] kindNames = Enum.GetNames(typeof(RuleKind));
            StringBuilder sb = new StringBuilder();
            foreach (string s in kindNames)
            {
                if ("Unknown" == s) continue;
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(s);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Handles ProviderPath rules on two item shapes. A virtualDirectory under an application
        /// is tested against an origin built from its ancestors, and its physicalPath is replaced.
        /// A metaProperty named "Path" under a metaKey is tested against the key's path, and its
        /// value is replaced. Other items return false.
        /// </summary>
        private bool ProcessVirtualDir(SyncItem sourceObject, out SyncItem destinationObject, string replacementValue)
        {
            bool processed = false;
            string parentOrigin = null;

            destinationObject = null;

            if (sourceObject.Name == "virtualDirectory")
            {
                SyncItem parentObject = sourceObject.Parent;
                if (parentObject == null || parentObject.Name != "application")
                {
                    // Unexpected nesting is an error, not a skip: StructureError is thrown with
                    // the item path.
                    throw SyncErrors.StructureError(sourceObject.Path, "ExpectingParentApplication");
                }

                string parentPath = parentObject.Attributes["path"].GetValue<string>();
                string sourcePath = sourceObject.Attributes["path"].GetValue<string>();

                // A root application's "/" is dropped so the slash is not doubled. Site "site1",
                // application "/" and directory "/img" give "site1/img"; application "/shop" gives
                // "site1/shop/img".
                if (parentPath == "/")
                {
                    parentPath = string.Empty;
                }

                SyncItem grandParentObject = parentObject.Parent;

                if (grandParentObject == null)
                {
                    throw SyncErrors.StructureError(sourceObject.Path, "NoGrandParent");
                }

                if (grandParentObject.Name == "site")
                {
                    parentOrigin = grandParentObject.Attributes["name"].GetValue<string>() + parentPath + sourcePath;
                }
                else if (grandParentObject.Name == "appHostConfig")
                {
                    // Under appHostConfig the origin is that item's path plus the directory path;
                    // the application path is not included.
                    parentOrigin = grandParentObject.Attributes["path"].GetValue<string>() + sourcePath;
                }
                else
                {
                    throw SyncErrors.StructureError(sourceObject.Path, "IncorrectGrandParent");
                }

                if (IsScopeMatch(parentOrigin))
                {
                    processed = true;

                    ConfigAttribute propertyInfo = sourceObject.Attributes["physicalPath"];
                    destinationObject = sourceObject.WithAttribute(new AttributeData(propertyInfo.Name, replacementValue, propertyInfo.Kind));
                }
            }
            else if (sourceObject.Name == "metaProperty")
            {
                SyncItem parentObject = sourceObject.Parent;
                if (parentObject == null || parentObject.Name != "metaKey")
                {
                    throw SyncErrors.StructureError(sourceObject.Path, "ExpectingParentMetaKey");
                }

                // Only the property named exactly "Path" (ordinal, case-sensitive) is rewritten,
                // and only if its metaKey's path is in scope.
                if (sourceObject.Attributes["name"].GetValue<string>() == "Path" && IsScopeMatch(parentObject.Path))
                {
                    processed = true;

                    ConfigAttribute propertyInfo = sourceObject.Attributes["value"];
                    destinationObject = sourceObject.WithAttribute(new AttributeData(propertyInfo.Name, replacementValue, propertyInfo.Kind));
                }
            }

            return processed;
        }

        /// <summary>
        /// Handles Binding rules. A site binding is tested by its site's name and has
        /// bindingInformation replaced. A ServerBindings or SecureBindings metabase property is
        /// tested by its key path and has its value replaced.
        /// </summary>
        private bool ProcessBinding(SyncItem sourceObject, out SyncItem destinationObject, string replacementValue)
        {
            bool processed = false;

            destinationObject = null;

            if (sourceObject.Name == "binding")
            {
                SyncItem parentObject = sourceObject.Parent;

                if (parentObject == null || parentObject.Name != "bindings")
                {
                    // Bindings must sit under bindings inside a site; any other nesting throws
                    // instead of returning false.
                    throw SyncErrors.StructureError(sourceObject.Path, "ExpectingParentBindings");
                }

                SyncItem grandParentObject = parentObject.Parent;

                if (grandParentObject == null || grandParentObject.Name != "site")
                {
                    throw SyncErrors.StructureError(sourceObject.Path, "ExpectingGrandParentSite");
                }

                ConfigAttribute propertyInfo;
                // A site without a name, or a binding missing bindingInformation or protocol, is
                // skipped quietly with false rather than an error.
                if (!grandParentObject.Attributes.TryGetValue("name", out propertyInfo))
                {
                    return processed;
                }

                if (IsScopeMatch(propertyInfo.GetValue<string>()))
                {
                    ConfigAttribute bindingInformation;
                    ConfigAttribute protocol;
                    if (!sourceObject.Attributes.TryGetValue("bindingInformation", out bindingInformation) || !sourceObject.Attributes.TryGetValue("protocol", out protocol))
                    {
                        return processed;
                    }

                    // With no match, every binding of a site in scope is replaced. Otherwise the
                    // protocol must be http or https in any case, and bindingInformation must pass
                    // RegexHelper.IsMatchSafe with _match.
                    if (_match == null ||
                        (string.Compare(protocol.GetValue<string>(), "http", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(protocol.GetValue<string>(), "https", StringComparison.OrdinalIgnoreCase) == 0) &&
                        RegexHelper.IsMatchSafe(bindingInformation.GetValue<string>(), _match))
                    {
                        processed = true;
                        destinationObject = sourceObject.WithAttribute(new AttributeData(bindingInformation.Name, replacementValue, bindingInformation.Kind));
                    }
                }
            }
            else if (sourceObject.Name == "metaProperty")
            {
                SyncItem parentObject = sourceObject.Parent;
                if (parentObject == null || parentObject.Name != "metaKey")
                {
                    throw SyncErrors.StructureError(sourceObject.Path, "ExpectingParentMetaKey");
                }

                ConfigAttribute nameAttribute;
                if (!sourceObject.Attributes.TryGetValue("name", out nameAttribute))
                {
                    return processed;
                }

                // Only these two metabase properties are considered, and unlike site bindings no
                // protocol check applies.
                if (nameAttribute.GetValue<string>() == "ServerBindings" || nameAttribute.GetValue<string>() == "SecureBindings")
                {
                    if (IsScopeMatch(parentObject.Path))
                    {
                        ConfigAttribute valueAttribute;
                        if (!sourceObject.Attributes.TryGetValue("value", out valueAttribute))
                        {
                            return processed;
                        }

                        if (_match == null || RegexHelper.IsMatchSafe(valueAttribute.GetValue<string>(), _match))
                        {
                            processed = true;

                            destinationObject = sourceObject.WithAttribute(new AttributeData(valueAttribute.Name, replacementValue, valueAttribute.Kind));
                        }
                    }
                }
            }

            return processed;
        }

        public RuleKind Kind
        {
            get 
            {
                return _kind;
            }
        }

        public string Scope
        {
            get 
            {
                // Returns the scope pattern text, or null while no scope is set.
                if (_scope != null)
                {
                    return _scope.ToString();
                }
                return null;
            }
        }

        public string Match
        {
            get
            {
                return _match;
            }
        }

        public string Tags
        {
            get
            {
                return _tags;
            }
        }

        /// <summary>
        /// First position number, passed to ReplaceAtPosition as its line argument.
        /// </summary>
        internal int LineNumber
        {
            get
            {
                return _skipCount;
            }
        }

        /// <summary>
        /// Second position number, passed to ReplaceAtPosition after LineNumber.
        /// </summary>
        internal int ColumnNumber
        {
            get
            {
                return _skipSize;
            }
        }

        #region IEquatable<SyncRule> Members

        /// <summary>
        /// Compares the parsed fields. _matchXPath is left out because it is compiled from _match,
        /// and scopes go through RegexHelper.AreEqual.
        /// </summary>
        public bool Equals(SyncRule other)
        {
            if (other == null)
            {
                return false;
            }
            if (this._skipCount == other._skipCount &&
                this._skipSize == other._skipSize &&
                this._replacementValueSize == other._replacementValueSize &&
                this._kind == other._kind &&
                this._match == other._match &&
                RegexHelper.AreEqual(this._scope, other._scope))
            {
                // Compared last and ordinally; neither side is null because every constructor
                // stores tags through ParseTags or copies them.
                return _tags == other._tags;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Writes the rule with the same attribute names the XML constructor reads. Kind is always
        /// written, scope and match only when set, and tags only when non-empty.
        /// </summary>
        internal void WriteXml(XmlElement element)
        {
            element.SetAttribute("kind", _kind.ToString());
            if (null != _scope)
            {
                element.SetAttribute("scope", _scope.ToString());
            }
            if (null != _match)
            {
                element.SetAttribute("match", _match);
            }
            if (!string.IsNullOrEmpty(Tags))
            {
                element.SetAttribute("tags", Tags);
            }
        }
    }
}
