/*
 * XML helpers: reader settings that ignore DTDs and resolve nothing external, content-node
 * filtering, boolean attribute parsing, attribute-value escaping, root element detection and
 * namespace manager setup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Deployment.Resources;

namespace XmlUtilities
{
    internal static class XmlHelper
    {
        internal static XmlReaderSettings CreateSafeReaderSettings()
        {
            XmlReaderSettings rs = new XmlReaderSettings();
            // Ignoring the DTD and leaving XmlResolver null means DOCTYPE declarations are skipped
            // and no external resources are fetched. TryGetRootElementName reads with these
            // settings.
            rs.DtdProcessing = DtdProcessing.Ignore;

            rs.XmlResolver = null;

            return rs;
        }

        public static bool IsContentNode(XPathNavigator navRow)
        {
            // Whitespace, significant whitespace, processing instructions and comments do not
            // count as content; elements, text and all other node kinds do.
            switch(navRow.NodeType)
            {
                case XPathNodeType.SignificantWhitespace:
                case XPathNodeType.Whitespace:
                case XPathNodeType.ProcessingInstruction:
                case XPathNodeType.Comment:
                    return false;

                default:
                    return true;
            }
        }

        public static bool GetBoolAttribute(XPathNavigator row, string tagName, string xPathStr, bool defaultValue)
        {
            // Reads the attribute named by xPathStr in no namespace; tagName is used only in the
            // error.
            string returnTypeValue = row.GetAttribute(xPathStr, string.Empty);
            bool boolToRet;
            
            // A missing or empty attribute gives defaultValue. Otherwise only text that
            // Boolean.TryParse accepts, such as "True" or "false", passes; "1" or "yes" throws.
            if(!String.IsNullOrEmpty(returnTypeValue))
            {
                if(!Boolean.TryParse(returnTypeValue, out boolToRet))
                {
                    throw new en.ConfigFormatException(row, tagName, StringResources.UnexpectedElement, xPathStr);
                }
            }
            else
            {
                boolToRet = defaultValue;
            }
            return boolToRet;
        }

        public static string EscapeAttributeValue(string attrValue)
        {
            StringBuilder attrOut = new StringBuilder();

            // The using block disposes the writer, which flushes it into attrOut before the
            // trimming below reads it.
            using(XmlTextWriter tempWriter =
                    new XmlTextWriter(new StringWriter(attrOut, CultureInfo.CurrentCulture)))
            {
                tempWriter.WriteAttributeString("", attrValue);
            }
            // Remove '="'
            attrOut.Remove(0, 2);
            // Remove trailing quote.
            StringBuilder trimAttrBuilder = attrOut;
            // trimAttrBuilder is the same StringBuilder as attrOut, so shortening it trims the
            // result. For example, a<b is written as ="a&lt;b" and returned as a&lt;b.
            int len = trimAttrBuilder.Length;
            trimAttrBuilder.Length = len - 1;
            return attrOut.ToString();
        }

        /// <summary>
        /// Retrieves the document element name from the input string
        /// </summary>
        /// <param name="xmlContents">XML document content to extract element name from</param>
        /// <param name="tagName">Document element name</param>
        /// <returns>true, if document element could be retrieved; else false</returns>
        internal static bool TryGetRootElementName(string xmlContents, out string tagName)
        {
            // tagName stays empty whenever the method returns false.
            tagName = string.Empty;
            try
            {
                using(StringReader sr = new StringReader(xmlContents))
                {
                    using(XmlReader reader = XmlReader.Create(sr, CreateSafeReaderSettings()))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        // The whole document is parsed, so malformed content after the root
                        // element also yields false.
                        doc.Load(reader);
                        XPathNavigator nav = doc.CreateNavigator();
                        nav.MoveToFollowing(XPathNodeType.Element);
                        tagName = nav.Name;
                        return true;
                    }
                }
            }
            catch(Exception ex)
            {
                // Empty input raises an XmlException and null input raises an ArgumentException
                // from StringReader, so both return false; other exception types propagate.
                if((ex is XmlException) ||
                    (ex is ArgumentException) ||
                    (ex is InvalidOperationException))
                {
                    return false;
                }
                throw;
            }
        }

        internal static XmlNamespaceManager CreateNamespaceManager(XPathNavigator doc)
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // Registers only the namespaces in scope at the navigator's current position,
            // excluding the xml prefix. The manager shares the navigator's NameTable.
            foreach(KeyValuePair<string, string> ns in doc.GetNamespacesInScope(XmlNamespaceScope.ExcludeXml))
            {
                string prefix;
                // The default namespace has no prefix, so it is registered under "DorvoDex" so
                // XPath queries can name it.
                if(string.IsNullOrEmpty(ns.Key))
                {
                    prefix = "DorvoDex";
                }
                else
                {
                    prefix = ns.Key;
                }
                nsmgr.AddNamespace(prefix, ns.Value);
            }
            return nsmgr;
        }
    }
}
