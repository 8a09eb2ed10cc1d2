/*
 * Maps sync objects to and from XML elements of a settings document. WriteSettings and
 * WriteElement store each value as an attribute, and its kind, type name, key name, link name,
 * flags, provider options and stream path as "DorvoDex." metadata attributes; BuildAttributes
 * reads them back lazily and decrypts values whose kind marks them encrypted. Encrypt and Decrypt
 * both receive InfoPath, built from the ancestors' element names and key values, so writer and
 * reader pass the same path for one place in the tree. Child wrappers share the parent's
 * encryption provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using Access;
using AssemblyLoading2;
using Deployment.Resources;
using Deployment.Settings;
using Keys;
using Providers4;
using Streams;
using nb;
using ml;
using pe;
using fy;
using dk;
using dd;
using a;
using zg;
using ri;
using ArchiveEncryptionContext = Microsoft.Web.Deployment.ArchiveEncryptionContext;

namespace Deployment.Settings2
{
    /// <summary>
    /// Wraps one XML element that stores a sync object. Its attributes store values; attributes
    /// whose names start with "DorvoDex." store metadata about them.
    /// </summary>
    internal class SettingsElement
    {
        internal const string Prefix = "DorvoDex.";
        internal const string ObjectResolverPrefix = "DorvoDex.ObjectResolver.";
        internal const string ProviderOptionsAttribute = "DorvoDex.DorvoDexProviderOptions";
        internal const string KeyAttributeNameAttribute = "DorvoDex.DorvoDexKeyAttributeName";
        internal const string StreamRelativeFilePathAttribute = "DorvoDex.DorvoDexStreamRelativeFilePath";
        internal const string LinkNameAttribute = "DorvoDex.DorvoDexLinkName";
        internal const string ObjectFlagsAttribute = "DorvoDex.DorvoDexObjectFlags";
        internal const string TypeSuffix = ".Type";
        internal const string EncryptionMethodAttribute = "EncryptionMethod";

        /// <summary>
        /// Wrapper of the parent element, null at the root; InfoPath walks these links.
        /// </summary>
        private SettingsElement _parent;
        /// <summary>
        /// The XML element this wrapper reads and writes; RenameElement replaces it.
        /// </summary>
        private XmlElement _serializer;
        /// <summary>
        /// Value attributes without the key, built once by BuildAttributes and cached; null until
        /// first read.
        /// </summary>
        private List<AttributeData> _attributes;
        /// <summary>
        /// Key attribute found by BuildAttributes; null when none is marked or the marked one is
        /// absent.
        /// </summary>
        private AttributeData _key;
        private EncryptionProvider _encryptionProvider;

        /// <summary>
        /// Root constructor. Root attributes named "DorvoDex.ObjectResolver.&lt;key&gt;" are
        /// registered as resolvers. They are the same ones that WriteResolverAttributes writes.
        /// </summary>
        public SettingsElement(XmlElement serializer, EncryptionProvider encryptionProvider, ObjectResolverCollection objectResolverMap)
            : this(null, serializer, encryptionProvider)
        {
            // Example: a root attribute "DorvoDex.ObjectResolver.abc" registers key "abc" with the
            // attribute's value.
            foreach (XmlAttribute attribute in serializer.Attributes)
            {
                if (attribute.Name.StartsWith(ObjectResolverPrefix, StringComparison.Ordinal))
                {
                    string key = attribute.Name.Substring(ObjectResolverPrefix.Length);
                    string value = attribute.Value;

                    objectResolverMap.AddResolver(key, value);
                }
            }
        }

        private SettingsElement(SettingsElement parent, XmlElement serializer, EncryptionProvider encryptionProvider)
        {
            _parent = parent;
            _serializer = serializer;
            _encryptionProvider = encryptionProvider;
        }

        /// <summary>
        /// Fills _attributes and _key on the first call only; later calls return at once, so XML
        /// changes made after that are not seen.
        /// </summary>
        private void BuildAttributes()
        {
            if (_attributes == null)
            {
                _attributes = new List<AttributeData>();

                // first, determine the key attibute name
                string keyAttributeName = null;

                // The marker names the value attribute that is the key; without it every value
                // goes to the list and _key stays null.
                if (_serializer.HasAttribute(KeyAttributeNameAttribute))
                {
                    keyAttributeName = _serializer.GetAttribute(KeyAttributeNameAttribute);
                }

                foreach (XmlAttribute attribute in _serializer.Attributes)
                {
                    // Metadata attributes are skipped. Each value attribute "x" may have a flags
                    // attribute "DorvoDex.x" and a type attribute "DorvoDex.x.Type".
                    if (!attribute.LocalName.StartsWith(Prefix, StringComparison.Ordinal))
                    {
                        AttributeKind attributeFlags = AttributeKind.None;

                        string attributeValue = attribute.Value;

                        string attributePrefix = Prefix + attribute.LocalName;

                        // GetAttribute returns an empty string when the flags attribute is absent,
                        // which leaves the kind None.
                        string attributeFlagsAttribute = _serializer.GetAttribute(attributePrefix);

                        if (!String.IsNullOrEmpty(attributeFlagsAttribute))
                        {
                            // Accepts names or the integer text that SetAttributeFlags writes;
                            // other text makes Enum.Parse throw.
                            attributeFlags = (AttributeKind)Enum.Parse(typeof(AttributeKind), attributeFlagsAttribute, false);
                        }

                        if ((attributeFlags & AttributeKind.Encrypted) == AttributeKind.Encrypted)
                        {
                            // The method is stored once per element under
                            // "DorvoDex.EncryptionMethod"; when absent the enum's default is used.
                            string encryptionValue = _serializer.GetAttribute(Prefix + EncryptionMethodAttribute);

                            ArchiveEncryptionContext.EncryptionMethod method = default(ArchiveEncryptionContext.EncryptionMethod);
                            if (!String.IsNullOrEmpty(encryptionValue))
                            {
                                try
                                {
                                    method = (ArchiveEncryptionContext.EncryptionMethod)Enum.Parse(typeof(ArchiveEncryptionContext.EncryptionMethod), encryptionValue);
                                }
                                catch (ArgumentException e)
                                {
                                    // An unknown method name is reported as an invalid encryption
                                    // method.
                                    throw new EncryptionException(e, KeyCode.InvalidEncryptionMethod, String.Empty, String.Empty);
                                }
                            }

                            ArchiveEncryptionContext.MultipleEncryptionContext encryptionContext = _encryptionProvider as ArchiveEncryptionContext.MultipleEncryptionContext;
                            // Only a multiple-method provider is told which method to use; other
                            // providers decrypt unchanged.
                            if (encryptionContext != null)
                            {
                                encryptionContext.EncryptionAlgorithm = method;
                            }

                            // Decrypts with this element's InfoPath and the attribute name, the
                            // same pair WriteSettings passes to Encrypt.
                            attributeValue = _encryptionProvider.Decrypt(this.InfoPath, attribute.LocalName, attributeValue);
                        }

                        // lookup type hint for the attribute
                        string typeAttribute = attributePrefix + TypeSuffix;
                        // The type hint, empty when absent, goes with the name, text and kind to
                        // AttributeData.Create.
                        AttributeData attributeData = AttributeData.Create(_serializer.GetAttribute(typeAttribute), attribute.LocalName, attributeValue, attributeFlags);

                        // The key is matched by name ignoring case and kept apart from the list.
                        if ((keyAttributeName != null) && keyAttributeName.Equals(attribute.LocalName, StringComparison.OrdinalIgnoreCase))
                        {
                            _key = attributeData;
                        }
                        else
                        {
                            _attributes.Add(attributeData);
                        }
                    }
                }
            }
        }

        public List<AttributeData> Attributes
        {
            get
            {
                BuildAttributes();
                return _attributes;
            }
        }

        public AttributeData KeyAttribute
        {
            get
            {
                BuildAttributes();
                return _key;
            }
        }

        public string StreamRelativePath
        {
            get
            {
                // Empty string when the object has no stream.
                return _serializer.GetAttribute(StreamRelativeFilePathAttribute);
            }
        }

        public AccessFlags ObjectFlags
        {
            get
            {
                AccessFlags flags = AccessFlags.None;
                // With no flags attribute the result is Mergeable alone; a stored value adds its
                // flags to Mergeable.
                if (_serializer != null && _serializer.HasAttribute(ObjectFlagsAttribute))
                {
                    string flagsString = _serializer.GetAttribute(ObjectFlagsAttribute);

                    flags = (AccessFlags)Enum.Parse(typeof(AccessFlags), flagsString);
                }

                return flags | AccessFlags.Mergeable; // Always mergable
            }
        }

        public void WriteSettings(SyncItem item)
        {
            // Clearing first drops the values and metadata of attributes the item no longer has;
            // child elements stay.
            _serializer.RemoveAllAttributes();

            if (item.KeyAttribute != null)
            {
                // add an attribute that indicates which attribute is the KeyAttribute
                _serializer.SetAttribute(KeyAttributeNameAttribute, item.KeyAttribute.Name);
            }

            foreach (ConfigAttribute attribute in item.Attributes)
            {
                // ValueText is what gets stored; an encrypted value replaces it in the same
                // attribute.
                string value = attribute.Value.ValueText;
                if ((attribute.Kind & AttributeKind.Encrypted) == AttributeKind.Encrypted)
                {
                    // Encrypts with the same InfoPath and name that BuildAttributes uses for
                    // decryption. InfoPath reads the key from the XML, so the key's name is
                    // written above, before any attribute.
                    value = _encryptionProvider.Encrypt(this.InfoPath, attribute.Name, value);

                    ArchiveEncryptionContext.MultipleEncryptionContext encryptionContext = _encryptionProvider as ArchiveEncryptionContext.MultipleEncryptionContext;

                    if (encryptionContext != null)
                    {
                        string method = encryptionContext.EncryptionAlgorithm.ToString();
                        // The method is written as the flags entry for the name
                        // "EncryptionMethod", which gives "DorvoDex.EncryptionMethod", the
                        // attribute the reader looks for.
                        ConfigAttribute encryptionMethod = new AttributeData(EncryptionMethodAttribute, method, AttributeKind.Internal);
                        SetAttributeFlags(encryptionMethod);
                    }
                }

                // The value is written under its own name, then its kind and type name as
                // metadata.
                _serializer.SetAttribute(attribute.Name, value);
                SetAttributeFlags(attribute);
            }

            if (item.LinkName != null)
            {
                _serializer.SetAttribute(LinkNameAttribute, item.LinkName);
            }

            if (item.ProviderInfo != null)
            {
                // Provider settings are serialized to text; ProviderOptions reads them back.
                _serializer.SetAttribute(ProviderOptionsAttribute, StreamHelper.FormatObject(item.ProviderInfo.Native));
            }

            AccessFlags flags = item.Flags;

            // Flags will always be Mergeable So remove it to check for other properties
            flags = flags & (~AccessFlags.Mergeable);

            // Nothing is written when Mergeable was the only flag; ObjectFlags adds it back on
            // read.
            if (flags != AccessFlags.None)
            {
                // Stored as the integer value, which Enum.Parse accepts when reading.
                string flagsString = ((int)flags).ToString(CultureInfo.InvariantCulture);
                _serializer.SetAttribute(ObjectFlagsAttribute, flagsString);
            }

            if (item.HasStream)
            {
                // Written only for items with a stream; StreamRelativePath reads it back.
                _serializer.SetAttribute(StreamRelativeFilePathAttribute, item.StreamPath);
            }
        }

        /// <summary>
        /// Writes "DorvoDex.&lt;name&gt;" with the kind as an integer unless it is None, and
        /// "DorvoDex.&lt;name&gt;.Type" when a type name is present; BuildAttributes reads both.
        /// </summary>
        private void SetAttributeFlags(ConfigAttribute attribute)
        {
            if (attribute.Kind != AttributeKind.None)
            {
                _serializer.SetAttribute(Prefix + attribute.Name, ((int)attribute.Kind).ToString(CultureInfo.InvariantCulture));
            }

            if (!String.IsNullOrEmpty(attribute.Value.TypeName))
            {
                _serializer.SetAttribute(Prefix + attribute.Name + TypeSuffix, attribute.Value.TypeName);
            }
        }

        /// <summary>
        /// Creates an element named childType at position index among this element's child nodes
        /// and wraps it with this wrapper as parent.
        /// </summary>
        public SettingsElement InsertChild(string childType, int index)
        {
            XmlElement serializerChildXmlElement = _serializer.OwnerDocument.CreateElement(childType);

            // -1 or any index past the end appends. Example: with three child nodes, index 2
            // inserts after ChildNodes[1], so the new element becomes the third; text and comment
            // nodes count as positions too.
            if (index == -1 || index >= _serializer.ChildNodes.Count)
            {
                _serializer.AppendChild(serializerChildXmlElement);
            }
            else if (index == 0)
            {
                _serializer.PrependChild(serializerChildXmlElement);
            }
            else
            {
                _serializer.InsertAfter(serializerChildXmlElement, _serializer.ChildNodes[index - 1]);
            }

            // The child shares this wrapper's encryption provider.
            return new SettingsElement(this, serializerChildXmlElement, _encryptionProvider);
        }

        public SettingsElement AddProviderChild(string serializerType, string storageRelativeFilePath, int index, string linkName)
        {
            // Provider children are named "DorvoDex.<type>". TryGetProviderName reverses this by
            // removing the prefix.
            SettingsElement serializerNode = this.InsertChild(Prefix + serializerType, index);
            // The storage path and link name go straight on the element; LinkName reads the link
            // name back.
            serializerNode._serializer.SetAttribute("path", storageRelativeFilePath);
            serializerNode._serializer.SetAttribute(LinkNameAttribute, linkName);

            return serializerNode;
        }

        /// <summary>
        /// The elements under this one, each as the settings of a child object.
        /// </summary>
        public IEnumerable<SettingsElement> Children
        {
            get
            {
                // Only element nodes are yielded; a fresh wrapper is made on each enumeration, so
                // attribute caches are not shared between passes.
                foreach (XmlNode node in _serializer.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    if (element != null)
                    {
                        yield return new SettingsElement(this, element, _encryptionProvider);
                    }
                }
            }
        }

        public string ElementName
        {
            get { return _serializer.Name; }
        }

        public string LinkName
        {
            get
            {
                string linkName = _serializer.GetAttribute(LinkNameAttribute);
                // A missing or empty link name both read as null.
                if (String.IsNullOrEmpty(linkName))
                {
                    return null;
                }
                return linkName;
            }
        }

        public ProviderInfo ProviderOptions
        {
            get
            {
                string provOptionsString = _serializer.GetAttribute(ProviderOptionsAttribute);
                if (String.IsNullOrEmpty(provOptionsString))
                {
                    return null;
                }

                bool succeeded = false;
                // Deserialization is capped at ConnectionLimits.SerializationBufferMaxReadSize;
                // when it does not succeed, DeserializationFailed is thrown.
                ProviderSettings providerSettings = (ProviderSettings)StreamHelper.TryReadValue(provOptionsString, out succeeded, ConnectionLimits.SerializationBufferMaxReadSize);
                if (!succeeded)
                {
                    throw new DeployException(KeyCode.DeserializationFailed, StringResources.DeserializeLargeStringError, StringResources.DeserializeLargeStringError);
                }
                return new ProviderInfo(providerSettings);
            }
        }

        public bool TryGetProviderName(out string serializerType, out string storageRelativeFilePath)
        {
            // Only elements whose name starts with the prefix come from AddProviderChild; other
            // elements return false with both outputs null.
            if (ElementName.StartsWith(Prefix, StringComparison.Ordinal))
            {
                serializerType = ElementName.Substring(Prefix.Length);
                storageRelativeFilePath = _serializer.GetAttribute("path");
                return true;
            }
            else
            {
                serializerType = null;
                storageRelativeFilePath = null;

                return false;
            }
        }

        public void RemoveFromParent()
        {
            XmlNode parentXmlNode = _serializer.ParentNode;

            // An element without a parent node is removed through the owner document.
            if (parentXmlNode != null)
            {
                parentXmlNode.RemoveChild(_serializer);
            }
            else
            {
                OwnerDocument.RemoveChild(_serializer);
            }
        }

        public XmlDocument OwnerDocument
        {
            get
            {
                return _serializer.OwnerDocument;
            }
        }

        /// <summary>
        /// XML element names cannot be changed, so a new element takes over the children and
        /// replaces the old one.
        /// </summary>
        public void RenameElement(string newName)
        {
            XmlElement newSerializerXmlElement = _serializer.OwnerDocument.CreateElement(newName);

            // AppendChild moves each node out of the old element, so index 0 holds the next one
            // until none are left.
            while (_serializer.HasChildNodes)
            {
                newSerializerXmlElement.AppendChild(_serializer.ChildNodes[0]);
            }

            XmlNode parentXmlNode = _serializer.ParentNode;

            // Only child nodes move; the old element's attributes are not copied, and the new
            // element is appended after its siblings rather than at the old position.
            parentXmlNode.RemoveChild(_serializer);
            parentXmlNode.AppendChild(newSerializerXmlElement);

            // Later calls on this wrapper act on the new element.
            _serializer = newSerializerXmlElement;
        }

        /// <summary>
        /// Stores each resolver as a root attribute "DorvoDex.ObjectResolver.&lt;key&gt;" holding
        /// the assembly identity of its type, which the root constructor reads back into the
        /// resolver collection.
        /// </summary>
        public static void WriteResolverAttributes(XmlDocument document, ObjectResolverCollection resolvers)
        {
            foreach (KeyValuePair<string, ObjectResolver> objectResolverEntry in resolvers)
            {
                string resolverInfo = AssemblyLoader.GetAssemblyIdentity(objectResolverEntry.Value.GetType());
                document.DocumentElement.SetAttribute(ObjectResolverPrefix + objectResolverEntry.Key, resolverInfo);
            }
        }

        /// <summary>
        /// Writes a manifest object and, recursively, all its children, one element per object
        /// named by its TypeName. The attribute layout matches WriteSettings, but values are
        /// written as their text with no encryption step, and the key is written as an ordinary
        /// value plus the key-name marker.
        /// </summary>
        public static void WriteElement(IManifestObject manifestObject, XmlElement objectSerializerXmlElement)
        {
            var attributes = new List<AttributeData>();
            if (manifestObject.KeyAttribute != null)
            {
                attributes.Add(manifestObject.KeyAttribute);
            }

            foreach (AttributeData attributeData in manifestObject.Attributes)
            {
                attributes.Add(attributeData);
            }

            foreach (AttributeData attribute in attributes)
            {
                objectSerializerXmlElement.SetAttribute(attribute.Name, attribute.Value.ValueText);
                if (attribute.Kind != AttributeKind.None)
                {
                    objectSerializerXmlElement.SetAttribute(Prefix + attribute.Name, ((int)attribute.Kind).ToString(CultureInfo.InvariantCulture));
                }
                if (!String.IsNullOrEmpty(attribute.Value.TypeName))
                {
                    objectSerializerXmlElement.SetAttribute(Prefix + attribute.Name + TypeSuffix, attribute.Value.TypeName);
                }
            }

            if (manifestObject.LinkName != null)
            {
                objectSerializerXmlElement.SetAttribute(LinkNameAttribute, manifestObject.LinkName);
            }

            if (manifestObject.KeyAttribute != null)
            {
                objectSerializerXmlElement.SetAttribute(KeyAttributeNameAttribute, manifestObject.KeyAttribute.Name);
            }

            if (manifestObject.ProviderOptions != null)
            {
                objectSerializerXmlElement.SetAttribute(ProviderOptionsAttribute, StreamHelper.FormatObject(manifestObject.ProviderOptions.Native));
            }

            AccessFlags flags = manifestObject.Flags;

            // Flags will always be Mergeable So remove it to check for other properties
            flags = flags & (~AccessFlags.Mergeable);

            if (flags != AccessFlags.None)
            {
                string flagsString = ((int)flags).ToString(CultureInfo.InvariantCulture);
                objectSerializerXmlElement.SetAttribute(ObjectFlagsAttribute, flagsString);
            }

            if (manifestObject.StreamRelativePath != null)
            {
                objectSerializerXmlElement.SetAttribute(StreamRelativeFilePathAttribute, manifestObject.StreamRelativePath);
            }

            // Each child element is filled before it is appended to this one.
            foreach (IManifestObject child in manifestObject.Children)
            {
                XmlElement serializerChildXmlElement = objectSerializerXmlElement.OwnerDocument.CreateElement(child.TypeName);
                WriteElement(child, serializerChildXmlElement);

                objectSerializerXmlElement.AppendChild(serializerChildXmlElement);
            }
        }

        private string InfoPath
        {
            get
            {
                if (_parent == null)
                {
                    return string.Empty;
                }

                StringBuilder s = new StringBuilder();
                s.Append(_parent.InfoPath);

                s.AppendFormat(CultureInfo.InvariantCulture, "/{0}", this.ElementName);

                if (this.KeyAttribute != null)
                {
                    s.AppendFormat(CultureInfo.InvariantCulture, "[@{0}='{1}']", this.KeyAttribute.Name, this.KeyAttribute.Value.ValueText);
                }

                return s.ToString();
            }
        }
    }
}
