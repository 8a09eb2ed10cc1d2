/*
 * Presents one XML element as an attribute provider. The element's name is the provider name. The
 * first attribute whose name contains "__key__" becomes the key attribute, and every other
 * attribute is exported as an ordinary attribute. Child elements become child sources that share
 * the parent's context, base path and list. An attribute name may end in a "__flag_<n>__" suffix,
 * whose number is parsed with the invariant culture and cast to AttributeKind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Access;
using Deployment.Session;
using nb;
using pe;

namespace AttributeSources
{
    class XmlAttributeSource : acp.ProviderBase
    {
        XmlElement _xe;
        string _basePath;
        List<string> _ifb;

        public XmlAttributeSource(XmlElement xe, DeploymentContext context, string basePath, List<string> ifb) : base(context)
        {
            _xe = xe;
            _basePath = basePath;
            // A null list is replaced by an empty one, so every child source built in
            // GetChildProviders receives a non-null list, the same instance as its parent's.
            if (null != ifb)
            {
                _ifb = ifb;
            }
            else
            {
                _ifb = new List<string> ();
            }
        }

        public override string ProviderName
        {
            get
            {
                return this._xe.Name;
            }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            foreach (XmlAttribute a in this._xe.Attributes)
            {
                string name = a.Name;
                // The match ignores case, and only the first attribute containing "__key__" is
                // used. If no attribute matches, the method returns null.
                int keyIndex = name.IndexOf("__key__", StringComparison.OrdinalIgnoreCase);
                if (keyIndex != -1)
                {
                    int flag = 0;
                    int flagIndex = name.IndexOf("__flag_", StringComparison.OrdinalIgnoreCase);

                    if (flagIndex != -1)
                    {
                        // Skips the seven characters of "__flag_", and the length drops the two
                        // trailing characters. For "path__key____flag_4__" the flag text is "4"
                        // and the name is "path". A non-numeric flag makes int.Parse throw
                        // FormatException.
                        flagIndex = flagIndex + 7;
                        flag = int.Parse(name.Substring(flagIndex, name.Length - flagIndex - 2), CultureInfo.InvariantCulture);
                    }

                    // The name is cut at "__key__", which also drops any flag suffix that follows
                    // it. With no flag, the kind is 0.
                    name = name.Substring(0, keyIndex);
                    return new AttributeData(name, a.Value, (AttributeKind)flag);
                }
            }

            return null;
        }

        public override AccessFlags EntryFlags
        {
            get
            {
                return AccessFlags.SkipChildMatching;
            }
        }

        /// <summary>
        /// The element's child elements, each an object of its own.
        /// </summary>
        public override IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            // Text, comment and other non-element nodes are skipped. Each child is a new source
            // built from the child element.
            foreach (XmlNode node in this._xe.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child != null)
                {
                    yield return new XmlAttributeSource(child, Context, _basePath, _ifb);
                }
            }
        }

        public override void GetAttributes(aab.AttributeWriter export)
        {
            foreach (XmlAttribute a in this._xe.Attributes)
            {
                string name = a.Name;
                // Key attributes are left out here because CreateKeyAttributeData reports them.
                if (name.IndexOf("__key__", StringComparison.OrdinalIgnoreCase) == -1)
                {

                    int flag = 0;
                    int flagIndex = name.IndexOf("__flag_", StringComparison.OrdinalIgnoreCase);

                    if (flagIndex != -1)
                    {
                        // Same parsing as for the key. For "path__flag_4__" the flag is 4 and the
                        // exported name is "path". Names without the suffix are exported unchanged
                        // with kind 0.
                        flagIndex = flagIndex + 7;
                        flag = int.Parse(name.Substring(flagIndex, name.Length - flagIndex - 2), CultureInfo.InvariantCulture);
                        name = name.Substring(0, name.IndexOf("__flag_", StringComparison.OrdinalIgnoreCase));
                    }
                    export.Add(new AttributeData(name, a.Value, (AttributeKind)flag));
                }
            }
        }
    } // class
} // namespace
