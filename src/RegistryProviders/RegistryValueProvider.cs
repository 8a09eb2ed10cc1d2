using System;
using System.Globalization;
using System.Text;
using Deployment.Resources;
using Microsoft.Win32;

namespace RegistryProviders
{
    internal class RegistryValueProvider : acp.ProviderBase
    {
        #region Constants
        
        internal const string ProviderKindLabel = "regValue";
        
        #endregion Constants

        private jw.RegistryHelper m_rootElem;
        private string m_valueName;
        private object value;
        private RegistryValueKind kind;
        private string m_normPath;
        private string m_keyAttribute;

        internal RegistryValueProvider(
            Providers4.ProviderInfo provider,
            Deployment.Session.DeploymentContext context,
            jw.RegistryHelper rootElem,
            string valueName,
            object value,
            RegistryValueKind kind) :
        base(provider, context)
        {
            this.m_rootElem = rootElem;
            this.m_keyAttribute = valueName;
            this.m_valueName = valueName;
            this.kind = kind;
            this.value = value;
        }

        /// <summary>
        /// The name may carry a key path. For example, "Software\A\Val" gives the value name "Val"
        /// and the path "Software\A". The key attribute keeps the full string.
        /// </summary>
        internal RegistryValueProvider(
            Providers4.ProviderInfo provider,
            Deployment.Session.DeploymentContext context,
            jw.RegistryHelper rootElem,
            string valueName) :
        base(provider, context)
        {
            this.m_rootElem = rootElem;
            this.m_keyAttribute = valueName;
            int lastSlashIndex = valueName.LastIndexOf('\\');
            if (lastSlashIndex != -1)
            {
                this.m_valueName = valueName.Substring(lastSlashIndex + 1);
                this.m_normPath = valueName.Remove(lastSlashIndex);
            }
            else
            {
                this.m_valueName = valueName;
            }
        }

        /// <summary>
        /// Gets the kind name of this provider.
        /// </summary>
        public override string ProviderName
        {
            get { return ProviderKindLabel; }
        }

        /// <summary>
        /// Empty for the value a sync starts from, so that the two sides' roots match; a value
        /// below a key is matched by its name.
        /// </summary>
        public override string Path
        {
            get { return m_rootElem == null ? string.Empty : null; }
        }

        #region SkipDirective core logic

        /// <summary>
        /// Creates a new key attribute data.
        /// </summary>
        /// <returns></returns>
        public override nb.AttributeData CreateKeyAttributeData()
        {
            return new nb.AttributeData("name", this.m_keyAttribute, pe.AttributeKind.WildCardPath);
        }

        /// <summary>
        /// Gets the attributes of the registry value.
        /// </summary>
        /// <returns></returns>
        public override void GetAttributes(aab.AttributeWriter serializer)
        {
            // Values passed to the constructor are used as they are. Otherwise the value is read
            // on first use and cached, with environment names left unexpanded so that the raw text
            // round-trips.
            if (value == null)
            {
                using (RegistryKey key = jw.RegistryHelper.OpenKey(this.NormalizedPath, true))
                {
                    try
                    {
                        this.value = key.GetValue(m_valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                        this.kind = key.GetValueKind(m_valueName);
                    }
                    catch (System.IO.IOException ex)
                    {
                        throw new Microsoft.Web.Deployment.DeploymentException(ex, StringResources.InvalidRegistryKey, m_keyAttribute);
                    }
                }
            }

            this.SerializeAttributes(serializer);
        }

        /// <summary>
        /// Gets an instance of registry value data source object resolver.
        /// </summary>
        /// <returns></returns>
        public override dk.ObjectResolver GetObjectResolver()
        {
            return new RegistryPaths.RegistryPathResolver();
        }

        /// <summary>
        /// Writes the valueType and value attributes.
        /// </summary>
        /// <param name="serializer">output stream where the attributes have to be written</param>
        private void SerializeAttributes(aab.AttributeWriter serializer)
        {
            object outValue = null;
            outValue = this.value;
            RegistryValueKind outKind = kind;

            // RegistryValueKind.Unknown means the value could not be obtained; nothing is written then.

            if (outKind != RegistryValueKind.Unknown)
            {
                serializer.Add(new nb.AttributeData("valueType", outKind.ToString()));

                string valueContent = null;

                switch (outKind)
                {
                    case RegistryValueKind.Binary:
                        valueContent = Convert.ToBase64String((byte[])outValue);
                        break;
                    case RegistryValueKind.MultiString:
                        // If we don't use a char referred to as terminator, we can't properly deserialize MultiStrings with empty values.
                        // Because of this, we need a few extra steps in order to obtain the value.
                        int byteCount = 0;
                        int charCounter = 0;
                        string[] values = (string[])outValue;

                        // We need to handle a MultiString with a single empty value.
                        if (values.Length == 0)
                        {
                            values = new string[] { string.Empty };
                        }

                        // On little endian, each char is 2 bytes long.
                        // The separator is also a char, except we don't need the separator at the end.
                        // Because of that, on the following loop we calculate the byte count.
                        foreach (string value in values)
                        {
                            // Each string takes its length plus one separator, in UTF-16 bytes.
                            // For example, { "ab", "c" } gives (3 + 2) * 2 = 10 bytes; dropping
                            // the trailing separator leaves 8 bytes, which is 4 chars: 'a', 'b',
                            // '\0', 'c'.
                            byteCount += (value.Length + 1) * 2;
                        }

                        // We need to remove 2 bytes from the final byte length, due to not needing the separator at the end.
                        char[] data = new char[(byteCount - 2) / 2];

                        // Copies char by char the array entries into a new char array, separating them by termination char.
                        int entryCounter = 0;
                        foreach (string value in values)
                        {
                            // Need to insert the separator?
                            if (entryCounter++ > 0)
                            {
                                data[charCounter++] = '\0';
                            }

                            // Copy the char.
                            for (int charLooper = 0; charLooper < value.Length; charLooper++)
                            {
                                data[charCounter++] = value[charLooper];
                            }
                        }

                        // Serializes the char array value onto the xml.
                        valueContent = Convert.ToBase64String(UnicodeEncoding.Unicode.GetBytes(data));
                        break;
                    default:
                        valueContent = outValue.ToString();
                        break;
                }

                serializer.Add(new nb.AttributeData("value", valueContent, pe.AttributeKind.WildCardValue));
            }
        }

        /// <summary>
        /// Delete the object in the specified path
        /// </summary>
        /// <param name="testOnly">testOnly flag describes if the current operation is a test or execute</param>
        public override void Delete(bool testOnly)
        {
            // In test mode nothing is touched and nothing is checked.
            if (testOnly)
            {
                return;
            }

            // Deleting a value that is absent, or under a key that cannot be opened, does nothing.
            using (RegistryKey registry = jw.RegistryHelper.OpenKey(this.NormalizedPath, true, false, false))
            {
                if ((registry != null)
                    && (registry.GetValue(m_valueName, null) != null))
                {
                    registry.DeleteValue(m_valueName);
                }
            }
        }

        /// <summary>
        /// Create the object in the specified path
        /// </summary>
        /// <param name="source">item containing object information</param>
        /// <param name="testOnly">testOnly flag describes if the current operation is a test or execute</param>
        public override void Add(fy.SyncItem source, bool testOnly)
        {
            if (testOnly)
            {
                return;
            }

            // The valueType string must exactly match a RegistryValueKind member name, since the
            // parse is case-sensitive. An unmatched name throws.
            RegistryValueKind valueKind = (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), source.Attributes["valueType"].GetValue<string>(), false);
            object valueData = GetRegValue(
                valueKind,
                source.Attributes["value"].GetValue<string>());

            using (RegistryKey valueRoot = jw.RegistryHelper.OpenKey(this.NormalizedPath, true, true, true))
            {
                valueRoot.SetValue(m_valueName, valueData, valueKind);
            }
        }

        /// <summary>
        /// Update the object in the specified path
        /// </summary>
        /// <param name="source">item containing object information</param>
        /// <param name="testOnly">testOnly flag describes if the current operation is a test or execute</param>
        public override void Update(fy.SyncItem source, bool testOnly)
        {
            Add(source, testOnly);   // For registry values, Add and Update are the same operation, just change value
        }

        /// <summary>
        /// Gets the normalized path of the registry key.
        /// </summary>
        private string NormalizedPath
        {
            get
            {
                // When no path was given in the name, the root element supplies it, or an empty
                // string if there is no root. The result is cached.
                if (this.m_normPath == null)
                {
                    if (this.m_rootElem != null)
                    {
                        this.m_normPath = this.m_rootElem.KeyPath;
                    }
                    else
                    {
                        this.m_normPath = string.Empty;
                    }
                }
                return this.m_normPath;
            }
        }

        /// <summary>
        /// Returns a varied object based on a given RegistryValueKind and a string.
        /// </summary>
        /// <param name="valueKind">Registry value kind of the value being obtained.</param>
        /// <param name="value">Value being converted to an object.</param>
        /// <returns>Returns a object of different types.</returns>
        private static object GetRegValue(RegistryValueKind valueKind, string value)
        {
            object result = null;

            // Kinds not listed here (None, Unknown) give null.
            if (valueKind == RegistryValueKind.Binary)
            {
                result = Convert.FromBase64String(value);
            }
            else if (valueKind == RegistryValueKind.DWord)
            {
                result = int.Parse(value, CultureInfo.InvariantCulture);
            }
            else if (valueKind == RegistryValueKind.String || valueKind == RegistryValueKind.ExpandString)
            {
                result = value;
            }
            else if (valueKind == RegistryValueKind.MultiString)
            {
                // The MultiString approach uses .NET .Split() method, because there's no method to serialize a char array.
                // We need to pass a new char[1] in order to make string.Split() works.
                byte[] bytes = Convert.FromBase64String(value);
                // Splits on '\0', which reverses the separator joining done in
                // SerializeAttributes.
                result = new string(UnicodeEncoding.Unicode.GetChars(bytes)).Split(new char[1]);
            }
            else if (valueKind == RegistryValueKind.QWord)
            {
                result = long.Parse(value, CultureInfo.InvariantCulture);
            }

            return result;
        }

        #endregion  /// SkipDirective core logic
    }
}
