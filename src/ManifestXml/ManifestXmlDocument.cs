/*
 * Loads, saves and rewrites manifest XML. Loading goes through LoadFromStream, which uses reader
 * settings from XmlHelper.CreateSafeReaderSettings and also drops comments, processing
 * instructions and whitespace. Parse errors become DeploymentException, and Load(string) wraps
 * missing-file and access errors the same way. NormalizeManifest rebuilds the content under a new
 * root of the same name. Alias elements fill the Aliases dictionary, entries whose provider kind
 * is IManifestFactory are rebuilt through the provider context, and every other element is
 * deep-copied with a link name. Resolver attributes are written last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Web.Deployment;
using Microsoft.Web.Deployment.Tracing;
using Deployment.Resources;
using Deployment.Settings;
using Deployment.Settings2;
using DeployProviders;
using FilePaths;
using FileStreams;
using Manifests;
using ProviderContexts;
using XmlUtilities;
using en;
using kv;
using dk;

namespace ManifestXml
{
    /// <summary>
    /// A manifest xml document that is loaded with safe reader settings and whose
    /// entries can be normalized into manifest objects.
    /// </summary>
    internal class ManifestXmlDocument : XmlDocument
    {
        #region public methods
        public ManifestXmlDocument()
        {
            // A null XmlResolver stops the document from resolving external resources such as
            // DTDs.
            XmlResolver = null;
        }

        public override void Save(string filename)
        {
            // FileMode.Create creates or truncates the file, and the using block closes the stream
            // even if the save throws.
            using (Stream manifestStream = FileStreamFactory.OpenFile(filename, FileMode.Create))
            {
                Save(manifestStream);
            }
        }

        public override void Load(Stream xmlStream)
        {
            // A stream has no path, so the exception for malformed XML carries null in place of a
            // file name.
            LoadFromStream(xmlStream, null);
        }

        public void LoadFromStream(Stream xmlStream, string manifestPathForException)
        {
            try
            {
                XmlReaderSettings loadOptions = XmlHelper.CreateSafeReaderSettings();
                loadOptions.IgnoreComments = true;
                loadOptions.IgnoreProcessingInstructions = true;
                loadOptions.IgnoreWhitespace = true;
                // With CheckCharacters off, the reader does not reject characters outside the XML
                // character ranges.
                loadOptions.CheckCharacters = false;
                using (XmlReader reader = XmlReader.Create(xmlStream, loadOptions))
                {
                    // base.Load receives a reader rather than a stream, so it does not re-enter
                    // the Load(Stream) override.
                    base.Load(reader);
                }
            }
            catch (XmlException e)
            {
                // Only XmlException is translated here; I/O errors from the stream pass through
                // unchanged.
                throw new Microsoft.Web.Deployment.DeploymentException(e, StringResources.CannotLoadXmlFile, manifestPathForException);
            }
        }

        /// <summary>
        /// Opens the file read-only and passes its name to LoadFromStream for error messages. A
        /// missing file or directory and denied access become DeploymentException, and parse errors
        /// are already wrapped inside LoadFromStream.
        /// </summary>
        public override void Load(string filename)
        {
            try
            {
                using (Stream fileStream = FileStreamFactory.OpenFileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    LoadFromStream(fileStream, filename);
                }
            }
            catch (FileNotFoundException e)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(e, StringResources.CannotLoadXmlFile, filename);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(e, StringResources.CannotLoadXmlFile, filename);
            }
            catch (DirectoryNotFoundException e)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(e, StringResources.CannotLoadXmlFile, filename);
            }
        }

        public void NormalizeManifest(ProviderContext context)
        {
            // Must follow a load, because it reads DocumentElement; on an empty document that is
            // null and the next lines throw NullReferenceException.
            int childNumber = 1;
            // The cache starts with providers under dirPath and filePath and gains each
            // factory-built entry below. The whole collection is handed to WriteResolverAttributes
            // at the end.
            var providerCache = new ObjectResolverCollection();
            providerCache.Add("dirPath", new FilePathProvider());
            providerCache.Add("filePath", new DeployProvider());
            // The new root is filled while the old children are still being enumerated and is only
            // swapped in after the loop, so the child list being enumerated is never modified.
            XmlElement rootElement = CreateElement(DocumentElement.Name);
           
            foreach (XmlNode childNode in DocumentElement.ChildNodes)
            {
                // Non-element children are not carried into the new root.
                var manifestElement = childNode as XmlElement;
                if (manifestElement != null)
                {
                    if (manifestElement.Name == "alias")
                    {
                        // Both from and to must be present and non-empty. A second alias with the
                        // same from, compared ignoring case, makes Dictionary.Add throw
                        // ArgumentException.
                        string from = manifestElement.GetAttribute("from", string.Empty);
                        if (string.IsNullOrEmpty(from))
                        {
                            throw new ConfigFormatException((XPathNavigator)null, "manifest.xml", StringResources.ExpectingAttribute, "alias/@from");
                        }
                        string to = manifestElement.GetAttribute("to", string.Empty);
                        if (string.IsNullOrEmpty(to))
                        {
                            throw new ConfigFormatException((XPathNavigator)null, "manifest.xml", StringResources.ExpectingAttribute, "alias/@to");
                        }
                        _aliasDictionary.Add(from, to);
                    }
                    else
                    {
                        // The counter only advances for non-alias elements. With children alias, a
                        // and b, the elements a and b get Child1 and Child2.
                        string linkName = "Child" + childNumber++;
                        var objectKey = new ProviderSettings(manifestElement.Name);
                        // Only providers whose kind implements IManifestFactory are rebuilt; every
                        // other element is copied as it stands.
                        if(objectKey.ProviderKind is IManifestFactory)
                        {
                            objectKey.Path = manifestElement.GetAttribute("path");
                            foreach (XmlAttribute attribute in manifestElement.Attributes)
                            {
                                bool attributeIsReserved = false;
                                // An attribute is reserved when its name matches any entry of
                                // ProviderPathFilters.DefaultPaths, ignoring case. Reserved
                                // attributes are not copied into Components, and path is already
                                // taken into Path above.
                                foreach (string reservedKeyword in ProviderPathFilters.DefaultPaths)
                                {
                                    if (reservedKeyword.Equals(attribute.Name, StringComparison.OrdinalIgnoreCase))
                                    {
                                        attributeIsReserved = true;
                                    }
                                }
                                if (!attributeIsReserved)
                                {
                                    objectKey.Components[attribute.Name].Value = attribute.Value;

                                }
                            }
                            // The context builds the manifest object from these settings. It is
                            // written back as an element named by its TypeName and then registered
                            // with the provider cache.
                            var buildObject = context.CreateManifest(objectKey);
                            buildObject.LinkName = linkName;
                            var xmlNode = CreateElement(buildObject.TypeName);
                            SettingsElement.WriteElement(buildObject, xmlNode);
                            rootElement.AppendChild(xmlNode);
                            providerCache.Add(buildObject);
                        }
                        else
                        {
                            XmlElement node = DeepCopy(manifestElement);
                            // Copied elements carry their link name in the
                            // DorvoDex.DorvoDexLinkName attribute, while factory-built entries
                            // carry it in LinkName.
                            node.SetAttribute("DorvoDex.DorvoDexLinkName", linkName);
                            
                            rootElement.AppendChild(node);
                        }
                    }

                }
            }
            // The old content, including the old root, is removed before the rebuilt root is
            // attached, because a document can hold only one document element.
            RemoveAll();
            AppendChild(rootElement);
            SettingsElement.WriteResolverAttributes(this, providerCache);
        }

        #endregion

        #region private methods
        /// <summary>
        /// Deep clone xml
        /// </summary>
        /// <param name="sourceNode">node to be cloned</param>
        /// <returns>The cloned node</returns>
        private XmlElement DeepCopy(XmlElement sourceNode)
        {
            // Only the element name, its attributes and its child elements are copied. Text, CDATA
            // and other node types are dropped, so element values are not kept.
            XmlElement newNode = CreateElement(sourceNode.Name);

            // Copy the attributes
            foreach (XmlAttribute attr in sourceNode.Attributes)
            {
                newNode.SetAttribute(attr.Name, attr.Value);
            }

            // Copy the Children
            foreach (XmlNode childNode in sourceNode.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    XmlElement childElement = childNode as XmlElement;
                    XmlElement newNodeChild = DeepCopy(childElement);
                    newNode.AppendChild(newNodeChild);
                }
            }
            return newNode;
        }
        #endregion

        #region Private members

        /// <summary>
        /// Keys compare ignoring case, so aliases that differ only in case count as duplicates. The
        /// dictionary lives with the document and is filled only by NormalizeManifest.
        /// </summary>
        private Dictionary<string, string> _aliasDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal Dictionary<string, string> Aliases
        {
            get
            {
                return _aliasDictionary;
            }
        }

        #endregion
    }
}
