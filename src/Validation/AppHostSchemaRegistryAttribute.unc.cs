/*
 * Holds one attribute constraint, made of a kind plus an optional validationString, and checks
 * values against it. Every constructor goes through Initialize, which checks that the kind and
 * validationString fit together and precomputes the regex or the list of allowed values. Validate
 * then uses those precomputed values, and SaveXml writes kind and validationString back out. The
 * AllowEmpty flag is kept apart from the base kind and only decides whether an empty string is
 * accepted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using an;
using App.Regex;
using Delimiters;
using Deployment.Resources;
using en;
using Providers;

namespace Validation
{
    /// <summary>
    /// Specifies constraints for a provided attribute.
    /// </summary>
    public class ValidationRule
    {
        private ProviderFlags _kind;
        private string _validationString;
        private string[] _enumValues;
        private Regex _validationRegex;

        internal ValidationRule(ValidationRule other)
        {
            // Rebuilds the rule from the other rule's kind and text rather than sharing its
            // fields, so the regex or value list is created again.
            Initialize(other.Kind, other.ValidationText);
        }

        internal ValidationRule(XPathNavigator doc, string logPath)
        {
            ProviderFlags kind = ProviderFlags.None;
            string validationString = null;
            // Reads only the attributes of the current node; any attribute name other than type,
            // kind and validationString raises ConfigFormatException.
            bool nonDefaultAttributes = doc.MoveToFirstAttribute();
            for (; nonDefaultAttributes; nonDefaultAttributes = doc.MoveToNextAttribute())
            {
                if (doc.Name == "type" || doc.Name == "kind")
                {
                    try
                    {
                        // Parsing ignores case. The continue skips the validationString test
                        // below, which would otherwise reject type and kind as unexpected.
                        kind = (ProviderFlags)Enum.Parse(typeof(ProviderFlags), doc.Value, true);
                        continue;
                    }
                    catch (ArgumentException ex)
                    {
                        Microsoft.Web.Deployment.DeploymentException innerOuterEx =
                            new Microsoft.Web.Deployment.DeploymentException(ex, StringResources.UnknownParameterValidationKind,
                            string.Join(", ", Enum.GetNames(typeof(ProviderFlags))));
                        throw new ConfigFormatException(doc, logPath, innerOuterEx);
                    }
                }

                if (doc.Name == "validationString")
                {
                    validationString = doc.Value;
                }
                else
                {
                    throw new ConfigFormatException(doc, logPath, StringResources.UnexpectedElement, doc.Name);
                }
            }

            try
            {
                Initialize(kind, validationString);
            }
            catch (Exception ex)
            {
                // Errors from Initialize, such as a missing validationString for Regex, are
                // wrapped again so that they carry the node and logPath.
                throw new ConfigFormatException(doc, logPath, ex);
            }
        }

        public ValidationRule(ProviderFlags kind, string validationString)
        {
            Initialize(kind, validationString);
        }

        private void Initialize(ProviderFlags kind, string validationString)
        {
            // Must be set before the switch, because kindBase reads Kind, which returns this
            // field.
            _kind = kind;
            switch (kindBase)
            {
                case ProviderFlags.None:
                    // A None kind combined with a validationString is rejected, and the error
                    // names Boolean, Enumeration and Regex.
                    if (!String.IsNullOrEmpty(validationString))
                    {
                        Microsoft.Web.Deployment.DeploymentException innerEx = new Microsoft.Web.Deployment.DeploymentException(StringResources.SettingsAreNotCompatible,
                            "validationString", "kind", ProviderFlags.None);
                        StringBuilder sb = new StringBuilder();
                        sb.Append(ProviderFlags.Boolean.ToString());
                        sb.Append(',');
                        sb.Append(ProviderFlags.Enumeration.ToString());
                        sb.Append(',');
                        sb.Append(ProviderFlags.Regex.ToString());
                        throw new Microsoft.Web.Deployment.DeploymentException(innerEx, StringResources.InvalidEnumSetting, "kind", sb.ToString());
                    }
                    break;
                case ProviderFlags.Regex:
                    if (String.IsNullOrEmpty(validationString))
                    {
                        throw new ArgumentException(
                            StringFormatter.Format(StringResources.ArgumentIsNotValid, "validationString"), "validationString");
                    }
                    _validationRegex = RegexHelper.CreateRegex(validationString);
                    break;
                case ProviderFlags.Enumeration:
                    if (String.IsNullOrEmpty(validationString))
                    {
                        throw new ArgumentException(
                            StringFormatter.Format(StringResources.ArgumentIsNotValid, "validationString"), "validationString");
                    }
                    // Values are split with PathSeparators.CommaChars and are not trimmed, so a
                    // space after a separator stays part of the next value.
                    _enumValues = validationString.Split(PathSeparators.CommaChars);
                    break;
                // A validationString given with Boolean is accepted and stored, but Validate does
                // not use it.
                case ProviderFlags.Boolean:
                    // No additional validation necessary.
                    break;
                default:
                    // Any other base kind is rejected with a message that lists every
                    // ProviderFlags name.
                    throw new Microsoft.Web.Deployment.DeploymentException(new ArgumentException(
                            StringFormatter.Format(StringResources.ArgumentIsNotValid, "kind"), "kind"),
                        StringResources.UnknownParameterValidationKind, String.Join(", ", Enum.GetNames(typeof(ProviderFlags))));
            }
            _validationString = validationString;
        }

        public ProviderFlags Kind
        {
            get { return _kind; }
        }

        public string ValidationText
        {
            get { return _validationString; }
        }

        private ProviderFlags kindBase
        {
            // Clears the AllowEmpty bit: with Kind set to Regex plus AllowEmpty, the base kind is
            // Regex and isOptional is true.
            get { return Kind & ~ProviderFlags.AllowEmpty; }
        }

        private bool isOptional
        {
            get { return (Kind & ProviderFlags.AllowEmpty) == ProviderFlags.AllowEmpty; }
        }

        internal void Validate(string attributeName, string valueToCheck)
        {
            string name = attributeName;
            string value = valueToCheck;
            // Only the empty string is governed by AllowEmpty. Null does not equal it and goes on
            // to the kind checks, where Regex and Boolean reject it and Enumeration finds no
            // match.
            if (String.Empty == value)
            {
                if (isOptional)
                {
                    return;
                }
                else
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ArgumentCannotBeNullOrEmpty, name);
                }
            }

            switch (kindBase)
            {
                case ProviderFlags.None:
                    // Nothing to validate
                    break;
                case ProviderFlags.Regex:
                    if ((null == value) || (!validationRegex.IsMatch(value)))
                    {
                        throw new Microsoft.Web.Deployment.DeploymentException(StringResources.RegexParameterValueValidationError, name, _validationString);
                    }
                    break;
                case ProviderFlags.Enumeration:
                    bool done = false;
                    // The comparison ignores case, so with allowed values Debug and Release the
                    // value 'release' passes and 'Test' throws.
                    foreach (string available in validationValues)
                    {
                        if (String.Equals(value, available, StringComparison.OrdinalIgnoreCase))
                        {
                            done = true;
                            break;
                        }
                    }

                    if (!done)
                    {
                        throw new Microsoft.Web.Deployment.DeploymentException(StringResources.EnumerationParameterValueValidationError, name, _validationString);
                    }
                    break;
                case ProviderFlags.Boolean:
                    bool parsedVal;
                    // Boolean.TryParse accepts 'true' and 'false' in any case, with surrounding
                    // white space allowed; '1' and 'yes' fail.
                    if ((null == value) || (!(Boolean.TryParse(value, out parsedVal))))
                    {
                        throw new Microsoft.Web.Deployment.DeploymentException(StringResources.BooleanParameterValueValidationError, name, Boolean.TrueString, Boolean.FalseString);
                    }
                    break;
            }
        }

        internal void SaveXml(XmlElement writer)
        {
            XmlElement docBuilder = writer;
            // Writes the same kind and validationString attribute names that the XPathNavigator
            // constructor reads; validationString is left out when it is null or empty.
            docBuilder.SetAttribute("kind", Kind.ToString());
            if (!String.IsNullOrEmpty(_validationString))
            {
                writer.SetAttribute("validationString", _validationString);
            }
        }

        private IEnumerable<string> validationValues
        {
            get { return _enumValues; }
        }

        private Regex validationRegex
        {
            get { return _validationRegex; }
        }
    }
}
