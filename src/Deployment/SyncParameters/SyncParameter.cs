/*
 * Models one named deployment parameter: its default and explicit value, tags, validation rule,
 * per-culture friendly names and descriptions, and an ordered list of SyncRule entries that say
 * where the value applies. Instances come from a parameter XML element, from another instance or
 * from code, and WriteXml writes the same attribute and child names back. When no explicit value
 * is set, Value returns the default with {name} tokens filled from the collection attached through
 * SetAccessControl. Mutating members raise IsDirty for change tracking. Equals compares the
 * definition field by field and ignores the explicit value.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml;
using System.Text.RegularExpressions;
using qk;
using App.Regex;
using ty;
using en;
using Deployment.Resources;
using Formatting;
using Options.Flags;
using Packages;
using Model.NamedItem;
using Phases;
using ip;
using Providers;
using SqlEscaping;
using SyncRules;
using Text;
using Validation;
using an;


namespace Deployment.SyncParameters
{
    public partial class SyncParameter : IEquatable<SyncParameter>, IPackageInfo, IParameterSerializable, IChangeTracked
    {
        /// <summary>
        /// Brace pair used to build {name} tokens in ReplaceTokens; ValidateName forbids both
        /// characters in names.
        /// </summary>
        private const string openBracket = "{";
        private const string closeBracket = "}";

        string _name;
        string _description;
        string _friendlyName;
        string _exampleOrDetail;
        string _defaultValue;
        /// <summary>
        /// Explicit value; null means unset, which makes Value and HasValue fall back to the
        /// default.
        /// </summary>
        string _value;

        /// <summary>
        /// Ordered SyncRule entries. The order matters for Equals and decides which entry
        /// ApplyMatchedValues picks first.
        /// </summary>
        List<SyncRule> _deploymentSyncTags;
        /// <summary>
        /// Owning collection, used as the token source when Value falls back to the default;
        /// attached or detached only through SetAccessControl.
        /// </summary>
        AccessControlList _parameterCollection;
        ValidationRule _validationParameter;

        /// <summary>
        /// Culture name to translated text; culture keys compare case-insensitively.
        /// </summary>
        Dictionary<string, string> _friendlyNameTranslationTable;
        Dictionary<string, string> _descriptionTranslationTable;

        /// <summary>
        /// Expects the navigator on a parameter element. Each attribute must be one of the known
        /// names, or a ConfigFormatException is thrown, and name is required once all attributes
        /// are read. Child elements are then read in document order; text and other non-element
        /// nodes are skipped.
        /// </summary>
        internal SyncParameter(XPathNavigator metadata, string xmlFilePath)
        {
            _tagData = new TagData(string.Empty);
            _deploymentSyncTags = new List<SyncRule>();
            _validationParameter = new ValidationRule(ProviderFlags.None, null);
            _friendlyNameTranslationTable = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _descriptionTranslationTable = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // Get all attributes of the parameter.
            bool hasAttribute = metadata.MoveToFirstAttribute();
            while (hasAttribute)
            {
                if (metadata.Name == "name")
                {
                    _name = ValidateName(metadata.Value);
                }
                else if (metadata.Name == "friendlyName")
                {
                    _friendlyName = metadata.Value;
                }
                else if (metadata.Name == "description")
                {
                    _description = metadata.Value;
                }
                else if (metadata.Name == "exampleOrDetail")
                {
                    _exampleOrDetail = metadata.Value;
                }
                else if (metadata.Name == "defaultValue")
                {
                    _defaultValue = metadata.Value;
                }
                else if (metadata.Name == "value")
                {
                    _value = metadata.Value;
                }
                else if (metadata.Name == "tags")
                {
                    SetTags(metadata.Value);
                }
                else
                {
                    throw new ConfigFormatException(metadata, xmlFilePath, StringResources.UnexpectedElement, metadata.Name);
                }

                // Move to next attribute.
                hasAttribute = metadata.MoveToNextAttribute();
            }

            // Validate if all required attributes are defined.
            if (string.IsNullOrEmpty(_name))
            {
                throw new ConfigFormatException(metadata, xmlFilePath, StringResources.MissingAttribute, "name");
            }

            // Check if that parameter has child.
            metadata.MoveToParent();
            // MoveToParent just above took the navigator from its last attribute back to the
            // element, so this steps into that element's children.
            if (metadata.MoveToFirstChild())
            {
                do
                {
                    if (metadata.NodeType == XPathNodeType.Element)
                    {
                        if (metadata.Name == "parameterEntry")
                        {
                            // AddEntry and the Validation setter both raise IsDirty, so a
                            // parameter read with entries or a validation child starts out dirty.
                            AddEntry(new SyncRule(metadata.Clone(), xmlFilePath));
                        }
                        else if (metadata.Name == "parameterValidation")
                        {
                            Validation = new ValidationRule(metadata.Clone(), xmlFilePath);
                        }
                        else if (metadata.Name == "description")
                        {
                            // A missing culture attribute gives an empty-string key. A second
                            // element with the same culture, compared case-insensitively, makes
                            // Dictionary.Add throw.
                            string cultureName = metadata.GetAttribute("culture", string.Empty);
                            string multilangString = metadata.Value;
                            Descriptions.Add(cultureName, multilangString);
                        }
                        else if (metadata.Name == "friendlyName")
                        {
                            string cultureName = metadata.GetAttribute("culture", string.Empty);
                            string multilangString = metadata.Value;
                            FriendlyNames.Add(cultureName, multilangString);
                        }
                        else
                        {
                            throw new ConfigFormatException(metadata, xmlFilePath, StringResources.ExpectingElement, "parameterEntry");
                        }

                    }
                } while (metadata.MoveToNext());
            }
        }

        /// <summary>
        /// Copies another parameter's definition. Validation and entries are copied through their
        /// own copy constructors, and the translation tables entry by entry. IsDirty starts false,
        /// and no owning collection is carried over.
        /// </summary>
        internal SyncParameter(SyncParameter original)
        {
            _tagData = new TagData(string.Empty);
            _deploymentSyncTags = new List<SyncRule>();
            _validationParameter = new ValidationRule(ProviderFlags.None, null);
            _friendlyNameTranslationTable = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _descriptionTranslationTable = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _name = original._name;
            _defaultValue = original._defaultValue;
            _friendlyName = original._friendlyName;
            _description = original._description;
            _exampleOrDetail = original._exampleOrDetail;
            _value = original._value;
            _tagData = original._tagData;
            _validationParameter = new ValidationRule(original._validationParameter);

            foreach (SyncRule param in original._deploymentSyncTags)
            {
                _deploymentSyncTags.Add(new SyncRule(param));
            }
            foreach (KeyValuePair<string, string> kvpair in original._friendlyNameTranslationTable)
            {
                this._friendlyNameTranslationTable.Add(kvpair.Key, kvpair.Value);
            }
            foreach (KeyValuePair<string, string> kvpair in original._descriptionTranslationTable)
            {
                this._descriptionTranslationTable.Add(kvpair.Key, kvpair.Value);
            }
        }

        /// <summary>
        /// The flags are passed on in their ToString form.
        /// </summary>
        public SyncParameter(string name, string friendlyName, string description, string defaultValue, OptionFlags tag)
            : this(name, friendlyName, description, defaultValue, tag.ToString())
        {
        }

        public SyncParameter(string name, string description, string defaultValue, string tags)
            : this(name, string.Empty, description, defaultValue, tags)
        {
        }

        public SyncParameter(string name, string friendlyName, string description, string defaultValue, string tags)
            : this(name, friendlyName, description, defaultValue, tags, false)
        {
        }

        /// <summary>
        /// Main constructor for parameters built in code. The name is checked by ValidateName and
        /// IsDirty starts false. allowEmpty replaces the default rule with one of kind
        /// ProviderFlags.AllowEmpty.
        /// </summary>
        public SyncParameter(string name, string friendlyName, string description, string defaultValue, string tags, bool allowEmpty)
        {
            _tagData = new TagData(string.Empty);
            _deploymentSyncTags = new List<SyncRule>();
            _validationParameter = new ValidationRule(ProviderFlags.None, null);
            _friendlyNameTranslationTable = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _descriptionTranslationTable = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            this._name = ValidateName(name);
            this._friendlyName = friendlyName;
            this._description = description;
            this._defaultValue = defaultValue;
            this._isDirty = false;
            SetTags(tags);
            if (allowEmpty)
            {
                this._validationParameter = new ValidationRule(ProviderFlags.AllowEmpty, null);
            }
        }

        public void AddEntry(SyncRule parameter)
        {
            _deploymentSyncTags.Add(parameter);
            IsDirty = true;
        }

        /// <summary>
        /// Membership uses the list's equality, that is SyncRule.Equals; IndexOfEntry relies on the
        /// same comparison.
        /// </summary>
        public bool ContainsEntry(SyncRule parameter)
        {
            if (_deploymentSyncTags.Contains(parameter))
            {
                return true;
            }

            return false;
        }

        public void RemoveEntry(SyncRule parameter)
        {
            _deploymentSyncTags.Remove(parameter);
            IsDirty = true;
        }

        /// <summary>
        /// The index goes straight to List.Insert, which throws ArgumentOutOfRangeException outside
        /// the range from zero to Count.
        /// </summary>
        public void InsertEntry(int index, SyncRule parameter)
        {
            _deploymentSyncTags.Insert(index, parameter);
            IsDirty = true;
        }

        public int IndexOfEntry(SyncRule parameter)
        {
            return _deploymentSyncTags.IndexOf(parameter);
        }

        /// <summary>
        /// Exposes the live list itself, so callers see later changes.
        /// </summary>
        public IEnumerable<SyncRule> Entries
        {
            get
            {
                return _deploymentSyncTags;
            }
        }

        public string DefaultValue
        {
            get { return this._defaultValue; }
        }

        public Dictionary<string, string> FriendlyNames
        {
            get
            {
                return _friendlyNameTranslationTable;
            }
        }

        public Dictionary<string, string> Descriptions
        {
            get
            {
                return _descriptionTranslationTable;
            }
        }

        /// <summary>
        /// Parameter name.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Translated friendly name of the parameter in the platform's current language.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                string translation;
                // Cultures are tried in the order GetCultureChain yields them, and the first
                // translation found wins. Without one, the friendlyName attribute is used, and if
                // that is null or empty, the friendly name from the parsed tags.
                foreach (string culture in GetCultureChain())
                {
                    if (_friendlyNameTranslationTable.TryGetValue(culture, out translation))
                    {
                        return translation;
                    }
                }

                if (string.IsNullOrEmpty(_friendlyName))
                {
                    return _tagData.FriendlyName;
                }
                return _friendlyName;
            }
        }

        /// <summary>
        /// Translated description of the parameter in the platform's current language.
        /// </summary>
        public string Description3
        {
            get
            {
                string translation;
                // Same lookup order as FriendlyName, falling back to the description attribute and
                // then to the tag-derived description.
                foreach (string culture in GetCultureChain())
                {
                    if (_descriptionTranslationTable.TryGetValue(culture, out translation))
                    {
                        return translation;
                    }
                }

                if (string.IsNullOrEmpty(_description))
                {
                    return _tagData.Description;
                }
                return _description;
            }
        }

        /// <summary>
        /// Summary of the parameter built from its friendly name and description.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return StringFormatter.Format(StringResources.GenericProviderSummary, new object[] { FriendlyName, Description3 });
            }
        }

        /// <summary>
        /// Tags associated with the parameter.
        /// </summary>
        public string Tags
        {
            get { return _tagData.Tags; }
        }

        public OptionFlags Tag
        {
            get { return _tagData.Tag; }
            // Setting Tag rebuilds the TagData from the flags' string form, so Tags then reflects
            // the new flags; this setter does not raise IsDirty.
            internal set
            {
                _tagData.Tag = value;
                SetTags(_tagData.Tag.ToString());
            }
        }

        #region Internal Section

        /// <summary>
        /// Change tracking through IChangeTracked reads and writes the same IsDirty flag.
        /// </summary>
        bool IChangeTracked.IsEnabled
        {
            get
            {
                return IsDirty;
            }
            set
            {
                IsDirty = value;
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            internal set { _isDirty = value; }
        }

        bool _isDirty;

        /// <summary>
        /// True only for an explicit value, including an empty string; a default value alone does
        /// not count.
        /// </summary>
        internal bool HasValue
        {
            get
            {
                if (_value != null)
                {
                    return true;
                }

                return false;
            }
        }

        public string Value
        {
            get
            {
                if (_value != null)
                {
                    return _value;
                }
                else
                {
                    // Without an explicit value, the default is returned with {name} tokens
                    // replaced from the owning collection. With no collection attached,
                    // ReplaceTokens returns the default unchanged.
                    return ReplaceTokens(DefaultValue, _parameterCollection);
                }
            }

            set
            {
                // The friendly name, or the plain name when that is empty, labels the value for
                // Validate. Validate runs before anything is stored, so a rule that throws leaves
                // the old value and dirty flag as they were.
                string name = null;
                if (!string.IsNullOrEmpty(FriendlyName))
                {
                    name = FriendlyName;
                }
                else
                {
                    name = Name;
                }

                Validation.Validate(name, value);

                _value = value;
                // Setting a value should set the dirty flag to true.
                IsDirty = true;
            }
        }

        public ValidationRule Validation
        {
            get { return _validationParameter; }
            set
            {
                // Null is rejected; any other rule replaces the current one and marks the
                // parameter dirty.
                if (value == null)
                {
                    throw new ArgumentNullException("value", StringFormatter.Format(StringResources.ArgumentIsNotValid, new object[] { "value" }));
                }

                _validationParameter = value;
                // Setting a validation should set the dirty flag to true.
                this._isDirty = true;
            }
        }

        /// <summary>
        /// Walks the table pairs in order and, for each pair, scans the ProviderPath entries for
        /// the first whose Match fits the pair's key. On a hit, the value is escaped for its scope
        /// and made into a literal regular expression, all entries are replaced by one rule with
        /// that pattern, and processing stops. endpointPath receives the raw value whenever a
        /// matched entry's scope is not a database provider.
        /// </summary>
        internal void ApplyMatchedValues(Dictionary<string, string> dependencyParameterTable, out string endpointPath)
        {
            endpointPath = string.Empty;
            foreach (KeyValuePair<string, string> param in dependencyParameterTable)
            {
                SyncRule removedDst = null;
                string escapedParamValue = string.Empty;

                foreach (SyncRule tag in _deploymentSyncTags)
                {
                    // The removedDst check makes the first matching entry win; later entries are
                    // skipped for this pair.
                    if (tag.Kind == Phase.ProviderPath &&
                        removedDst == null &&
                        RegexHelper.IsMatchSafe(param.Key, tag.Match))
                    {
                        removedDst = tag;
                        escapedParamValue = param.Value;
                        if (!DeploymentProviderRegistry.IsDatabaseProvider(tag.Scope))
                        {
                            endpointPath = param.Value;
                        }

                        // For dbFullSql, the value is SQL-escaped first. If escaping throws
                        // ArgumentException, the match is dropped and the scan continues with the
                        // next entry.
                        if ("dbFullSql".Equals(tag.Scope, StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                escapedParamValue = SqlScriptEscaper.Escape(escapedParamValue);
                            }
                            catch (ArgumentException)
                            {
                                removedDst = null;
                                continue;
                            }
                        }

                        // Regex.Escape makes the value match literally. Example: the value my
                        // site/app, for a non-database scope whose Match ends in $, becomes my\
                        // site/app$.
                        escapedParamValue = Regex.Escape(escapedParamValue);
                        // setAcl scopes are always anchored with a trailing $; other non-database
                        // scopes are anchored only when their own Match is.
                        if ("setAcl".Equals(tag.Scope, StringComparison.OrdinalIgnoreCase) &&
                            !escapedParamValue.EndsWith("$", StringComparison.OrdinalIgnoreCase))
                        {
                            escapedParamValue = escapedParamValue + "$";
                        }

                        if (!DeploymentProviderRegistry.IsDatabaseProvider(tag.Scope) &&
                            tag.Match.EndsWith("$", StringComparison.OrdinalIgnoreCase) &&
                            !escapedParamValue.EndsWith("$", StringComparison.OrdinalIgnoreCase))
                        {
                            escapedParamValue = escapedParamValue + "$";
                        }
                    }
                }

                // Only the first table pair that matched is applied. The entry list is cleared and
                // rebuilt through AddEntry, which marks the parameter dirty.
                if (removedDst != null)
                {
                    // We found our parameter, replace the collection with it.
                    _deploymentSyncTags.Clear();
                    AddEntry(new SyncRule(removedDst.Kind, removedDst.Scope,
                        escapedParamValue, removedDst.Tags));
                    break;
                }
            }
        }

        /// <summary>
        /// Serialization includes the explicit value; WriteXml with exportValue false leaves it
        /// out.
        /// </summary>
        internal void Serialize(XmlElement element)
        {
            WriteXml(element, true);
        }

        /// <summary>
        /// The name is always written. friendlyName, description, exampleOrDetail and tags are
        /// written only when non-empty, defaultValue whenever it is non-null (even if empty), and
        /// value only when exportValue is set and it is non-null. Child elements follow in this
        /// order: the validation element when its kind is not None, per-culture friendly names,
        /// per-culture descriptions, then each entry. These are the names the XML constructor reads
        /// back.
        /// </summary>
        internal void WriteXml(XmlElement element, bool exportValue)
        {
            element.SetAttribute("name", _name);
            if (!string.IsNullOrEmpty(_friendlyName))
            {
                element.SetAttribute("friendlyName", _friendlyName);
            }

            if (!string.IsNullOrEmpty(_description))
            {
                element.SetAttribute("description", _description);
            }

            if (!string.IsNullOrEmpty(_exampleOrDetail))
            {
                element.SetAttribute("exampleOrDetail", _exampleOrDetail);
            }

            if (_defaultValue != null)
            {
                element.SetAttribute("defaultValue", _defaultValue);
            }

            if (exportValue && _value != null)
            {
                element.SetAttribute("value", _value);
            }

            if (!string.IsNullOrEmpty(_tagData.Tags))
            {
                element.SetAttribute("tags", _tagData.Tags);
            }


            // Write the validation entry if it is set.
            if ((Validation.Kind != ProviderFlags.None))
            {
                // Create the new xml element.
                XmlElement validationElement = element.OwnerDocument.CreateElement("parameterValidation");

                // Write the validation parameter.
                Validation.SaveXml(validationElement);

                // Add the validation entry to the parameter entry.
                element.AppendChild(validationElement);
            }

            // Set friendly name tags.
            foreach (KeyValuePair<string, string> kvpair in FriendlyNames)
            {
                XmlElement friendlyNameElement = element.OwnerDocument.CreateElement("friendlyName");
                friendlyNameElement.SetAttribute("culture", kvpair.Key);
                friendlyNameElement.InnerText = kvpair.Value;
                element.AppendChild(friendlyNameElement);
            }
            // Set description tags.
            foreach (KeyValuePair<string, string> kvpair in Descriptions)
            {
                XmlElement descriptionElement = element.OwnerDocument.CreateElement("description");
                descriptionElement.SetAttribute("culture", kvpair.Key);
                descriptionElement.InnerText = kvpair.Value;
                element.AppendChild(descriptionElement);
            }

            // Save each parameter entry.
            foreach (SyncRule param in _deploymentSyncTags)
            {
                XmlElement parameterEntryElement = element.OwnerDocument.CreateElement("parameterEntry");
                param.WriteXml(parameterEntryElement);
                element.AppendChild(parameterEntryElement);
            }
        }

        /// <summary>
        /// Attaches the owning collection once. Setting it while none is held succeeds, and passing
        /// null detaches. Attaching a collection while one is held, even the same one, throws a
        /// DeploymentException that names the parameter.
        /// </summary>
        internal void SetAccessControl(AccessControlList parameterCollection)
        {
            if (_parameterCollection == null)
            {
                _parameterCollection = parameterCollection;
                return;
            }

            if (parameterCollection == null)
            {
                _parameterCollection = null;
                return;
            }

            throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ParameterAlreadyBelongsToACollection, new object[] { Name });
        }

        /// <summary>
        /// Treats null and empty as equal and otherwise compares ordinally: null and an empty
        /// string are equal, while a and A are not.
        /// </summary>
        static bool TagEquals(string lhs, string rhs)
        {
            if (String.IsNullOrEmpty(lhs) && String.IsNullOrEmpty(rhs))
            {
                return true;
            }
            else
            {
                return (lhs == rhs);
            }
        }

        /// <summary>
        /// Compares the definition, not the explicit value, dirty flag or owning collection.
        /// DefaultValue is compared strictly, so null differs from empty there. Entries must match
        /// in order, and the translation tables must match by culture and text.
        /// </summary>
        public bool Equals(SyncParameter other)
        {
            if (other == null)
            {
                return false;
            }

            if (!TagEquals(this._name, other._name) ||
                !TagEquals(this._friendlyName, other._friendlyName) ||
                !TagEquals(this._description, other._description) ||
                !TagEquals(this._exampleOrDetail, other._exampleOrDetail) ||
                this._defaultValue != other._defaultValue ||
                !this._tagData.Equals(other._tagData))
            {
                return false;
            }

            if (_validationParameter.Kind != other._validationParameter.Kind ||
                !TagEquals(_validationParameter.ValidationText, other._validationParameter.ValidationText))
            {
                return false;
            }

            if (_deploymentSyncTags.Count != other._deploymentSyncTags.Count ||
                _friendlyNameTranslationTable.Count != other._friendlyNameTranslationTable.Count ||
                _descriptionTranslationTable.Count != other._descriptionTranslationTable.Count)
            {
                return false;
            }

            for (int i = 0; i < _deploymentSyncTags.Count; i++)
            {
                if (!this._deploymentSyncTags[i].Equals(other._deploymentSyncTags[i]))
                {
                    return false;
                }
            }

            // With equal counts, finding each key of this table in the other, case-insensitively,
            // is enough to show both tables have the same keys.
            foreach (KeyValuePair<string, string> kvpair in this._friendlyNameTranslationTable)
            {
                string value;
                if (!other._friendlyNameTranslationTable.TryGetValue(kvpair.Key, out value))
                {
                    return false;
                }
                else
                {
                    if (!TagEquals(kvpair.Value, value))
                    {
                        return false;
                    }
                }
            }
            foreach (KeyValuePair<string, string> kvpair in this._descriptionTranslationTable)
            {
                string value;
                if (!other._descriptionTranslationTable.TryGetValue(kvpair.Key, out value))
                {
                    return false;
                }
                else
                {
                    if (!TagEquals(kvpair.Value, value))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion

        void SetTags(string newTags)
        {
            _tagData = new TagData(newTags);
        }

        /// <summary>
        /// Replaces each {name} token with that parameter's explicit value, or else its default;
        /// parameters with neither are skipped. Parameters are applied in collection order, so text
        /// inserted by one can be replaced by a later one. Example: the text {site}/app with site
        /// set to web1 gives web1/app. Null or empty text, or a null list, is returned as is.
        /// </summary>
        internal static string ReplaceTokens(string valueToReturn, IEnumerable<SyncParameter> parameters)
        {
            if (!string.IsNullOrEmpty(valueToReturn) && parameters != null)
            {
                foreach (SyncParameter param in parameters)
                {
                    string possibleReplacedString = null;
                    if (param._value != null)
                    {
                        possibleReplacedString = param._value;
                    }
                    else if (param.DefaultValue != null)
                    {
                        possibleReplacedString = param.DefaultValue;
                    }
                    else
                    {
                        possibleReplacedString = null;
                    }

                    if (possibleReplacedString != null)
                    {
                        string parameterReplace = openBracket + param.Name + closeBracket;
                        valueToReturn = TextReplacer.ReplaceAll(valueToReturn, parameterReplace, possibleReplacedString);
                    }
                }
            }

            return valueToReturn;
        }

        /// <summary>
        /// Rejects a null or empty name with ArgumentNullException and any brace with
        /// ArgumentException, since a brace in the name would break the {name} token that
        /// ReplaceTokens builds.
        /// </summary>
        static string ValidateName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (name.Contains(openBracket) || name.Contains(closeBracket))
            {
                throw new ArgumentException(StringFormatter.Format(StringResources.ArgumentHasBadCharacters, new object[] { name, "name", openBracket + closeBracket }), "name");
            }

            return name;
        }
    }
}
