using System;
using System.Globalization;
using System.Text;
using System.Xml.XPath;
using Deployment.Resources;
using fy;
using IisMetadata;
using ml;
using DeploymentException = Microsoft.Web.Deployment.DeploymentException;

namespace App.Attributes
{
    internal class SyncAttribute
    {
        private static MetaPropertyRegistry _registry = new MetaPropertyRegistry();

        private string _name;
        private uint _propertyId;
        private uint _userType;
        private sk.MetadataType _dataType;
        private Permissions2.PermissionFlags _attributes;
        private object _value;

        public SyncAttribute(uint propertyId, sk.MetadataType dataType, uint userType, Permissions2.PermissionFlags attributes, object value) : this(propertyId)
        {
            _dataType = dataType;
            _userType = userType;
            _attributes = attributes;
            _value = value;
        }

        public SyncAttribute(uint propertyId)
        {
            _propertyId = propertyId;
            _name = MessageCatalog.GetPropertyName(_propertyId);
        }

        private static string GetAttributeValue(SyncItem item, string attributeName)
        {
            ConfigAttribute attribute = item.Attributes[attributeName];
            if (attribute == null)
            {
                throw new DeploymentException(StringResources.InvalidDeploymentObjectAttribute, new object[] { attributeName, item.Name });
            }
            return attribute.GetValue<string>();
        }

        private static uint GetUIntAttribute(SyncItem item, string attributeName)
        {
            string text = GetAttributeValue(item, attributeName);
            uint result;
            if (!uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                throw new DeploymentException(StringResources.CannotConvertDeploymentObjectAttributeToType, new object[] { attributeName, item.Name, text, typeof(uint) });
            }
            return result;
        }

        private static T GetEnumAttribute<T>(SyncItem item, string attributeName)
        {
            string text = GetAttributeValue(item, attributeName);
            T result;
            try
            {
                result = (T)Enum.Parse(typeof(T), text);
            }
            catch (ArgumentException ex)
            {
                throw new DeploymentException(ex, StringResources.CannotConvertDeploymentObjectAttributeToType, new object[] { attributeName, item.Name, text, typeof(T) });
            }
            return result;
        }

        /// <summary>
        /// Rebuilds an attribute from a sync item. Every listed attribute must exist, or a
        /// DeploymentException naming it and the item is thrown; an unsupported data type is
        /// rejected the same way.
        /// </summary>
        public SyncAttribute(SyncItem item)
        {
            _name = GetAttributeValue(item, "name");
            _propertyId = GetUIntAttribute(item, "propertyId");
            _userType = GetUIntAttribute(item, "userType");
            _attributes = GetEnumAttribute<Permissions2.PermissionFlags>(item, "attributes");
            _dataType = GetEnumAttribute<sk.MetadataType>(item, "dataType");
            switch (_dataType)
            {
                case sk.MetadataType.DWord:
                    _value = GetUIntAttribute(item, "value");
                    return;
                case sk.MetadataType.String:
                case sk.MetadataType.ExpandString:
                    _value = GetAttributeValue(item, "value");
                    return;
                case sk.MetadataType.Binary:
                    // Binary values travel as base64 text; malformed input raises a
                    // FormatException rather than a DeploymentException.
                    _value = Convert.FromBase64String(GetAttributeValue(item, "value"));
                    return;
                case sk.MetadataType.MultiString:
                    // Text form carries entries separated by single nulls, so no terminator is
                    // trimmed here, unlike the base64 form read from XML.
                    _value = GetAttributeValue(item, "value").Split(new char[] { '\0' });
                    return;
                default:
                    throw new DeploymentException(StringResources.UnknownMetadataDataType, new object[] { _dataType });
            }
        }

        /// <summary>
        /// Rebuilds an attribute from XML with ids, types and flags as invariant-culture integers;
        /// parse failures surface as the framework's format exceptions.
        /// </summary>
        public SyncAttribute(XPathNavigator navigator)
        {
            // The name comes from the shared registry keyed by property id, not from the XML.
            _propertyId = uint.Parse(navigator.GetAttribute("id", string.Empty), CultureInfo.InvariantCulture);
            _name = MessageCatalog.GetPropertyName(_propertyId);
            _userType = uint.Parse(navigator.GetAttribute("ut", string.Empty), CultureInfo.InvariantCulture);
            _attributes = (Permissions2.PermissionFlags)uint.Parse(navigator.GetAttribute("attr", string.Empty), CultureInfo.InvariantCulture);
            string data = navigator.GetAttribute("data", string.Empty);
            _dataType = (sk.MetadataType)uint.Parse(navigator.GetAttribute("dt", string.Empty), CultureInfo.InvariantCulture);
            switch (_dataType)
            {
                case sk.MetadataType.DWord:
                    _value = uint.Parse(data, CultureInfo.InvariantCulture);
                    return;
                case sk.MetadataType.String:
                    _value = data;
                    return;
                case sk.MetadataType.Binary:
                    _value = Convert.FromBase64String(data);
                    return;
                case sk.MetadataType.ExpandString:
                    _value = data;
                    return;
                case sk.MetadataType.MultiString:
                    byte[] bytes = Convert.FromBase64String(data);
                    char[] chars = Encoding.Unicode.GetChars(bytes);
                    // The payload is UTF-16 text ending in two null characters, the terminator of
                    // the last entry and of the list, so both are cut before splitting on '\0'.
                    _value = new string(chars, 0, chars.Length - 2).Split(new char[] { '\0' });
                    return;
                default:
                    throw new DeploymentException(StringResources.UnknownMetadataDataType, new object[] { _dataType });
            }
        }

        public static MetaPropertyRegistry MessageCatalog
        {
            get { return _registry; }
        }

        public string Name
        {
            get { return _name; }
        }

        public uint PropertyId
        {
            get { return _propertyId; }
        }

        public uint UserType
        {
            get { return _userType; }
        }

        public sk.MetadataType DataType
        {
            get { return _dataType; }
        }

        public Permissions2.PermissionFlags Attributes
        {
            get { return _attributes; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Produces the form read back by the XPathNavigator constructor: DWord as text, Binary and
        /// MultiString as base64.
        /// </summary>
        public string SerializeValue()
        {
            switch (_dataType)
            {
                case sk.MetadataType.DWord:
                    return _value.ToString();
                case sk.MetadataType.String:
                case sk.MetadataType.ExpandString:
                    return (string)_value;
                case sk.MetadataType.Binary:
                    return Convert.ToBase64String((byte[])_value);
                case sk.MetadataType.MultiString:
                    string[] values = (string[])_value;
                    // One slot is reserved for the final list terminator; each entry adds its own
                    // length plus one separator. For entries "a" and "bc" the length is 1 + 2 + 3
                    // = 6.
                    int length = 1;
                    foreach (string value in values)
                    {
                        length += value.Length + 1;
                    }
                    char[] chars = new char[length];
                    int position = 0;
                    foreach (string value in values)
                    {
                        value.CopyTo(0, chars, position, value.Length);
                        position += value.Length;
                        chars[position++] = '\0';
                    }
                    // Writes the closing second null, so the encoded form matches what the
                    // XPathNavigator constructor strips off.
                    chars[position] = '\0';
                    return Convert.ToBase64String(Encoding.Unicode.GetBytes(chars));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Joins entries with single nulls and no trailing terminator, unlike SerializeValue; this
        /// is the form the SyncItem constructor splits back apart.
        /// </summary>
        public string SerializeValueText()
        {
            switch (_dataType)
            {
                case sk.MetadataType.DWord:
                    return _value.ToString();
                case sk.MetadataType.String:
                case sk.MetadataType.ExpandString:
                    return (string)_value;
                case sk.MetadataType.Binary:
                    return Convert.ToBase64String((byte[])_value);
                case sk.MetadataType.MultiString:
                    StringBuilder builder = new StringBuilder();
                    foreach (string value in (string[])_value)
                    {
                        if (builder.Length != 0)
                        {
                            builder.Append('\0');
                        }
                        builder.Append(value);
                    }
                    return builder.ToString();
                default:
                    return null;
            }
        }
    }
}
