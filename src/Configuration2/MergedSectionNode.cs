/*
 * Exposes one configuration section, or one element inside it, as a provider keyed by a path
 * string. The path is parsed only when GetAttributes runs. It picks an app host, matches a known
 * section name, fetches that section and, if more path follows, resolves the rest as an XPath over
 * the section's sync item tree. The result is kept in sectionElement, which GetChildProviders
 * returns and AddChild rebuilds, so GetAttributes has to run before either of them.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using aab;
using acp;
using fy;
using fz;
using nb;
using Interop.MetadataAccess;
using Providers4;
using Deployment.Session;
using Deployment.Resources;

namespace Configuration2 {
    internal class MergedSectionNode : ProviderBase
    {
        /// <summary>
        /// Fetched from the context at the start of each GetAttributes call; null before the first
        /// call.
        /// </summary>
        private ConfigurationHost configurationHost;
        /// <summary>
        /// Raw path as given, optionally prefixed with "[apphost]"; it is parsed by GetAttributes
        /// and used unchanged as the key attribute.
        /// </summary>
        private string path;
        /// <summary>
        /// The single child provider; null until GetAttributes succeeds, and replaced each time
        /// GetAttributes runs again.
        /// </summary>
        private ElementProvider sectionElement;


        #region Constructor
        public MergedSectionNode(ProviderInfo providerInfo, DeploymentContext context, string path) : base(providerInfo, context)
        {
            #region Implementation
            this.path = path;
            #endregion
        }
        #endregion

        public override AttributeData CreateKeyAttributeData()
        {
            #region Implementation
            // The key is the raw path with any bracketed host prefix included, so the same section
            // under two hosts gives two different keys.
            return new AttributeData("path", this.path);
            #endregion
        }
        #region Internal Fields
        #endregion

        #region Public properties
        public override string ProviderName {
            get { return "mergedSection"; }
        }
        #endregion

        #region Private Methods
        private ElementProvider CreateElementProvider(ConfigurationElement2 section) {
            #region Implementation
            return new ElementProvider(this.Context, false, this.configurationHost, null, section);
            #endregion
        }

        private SyncItem CreateSyncItem(ProviderBase provider) {
            #region Implementation
            return SyncItem.FromProvider(provider);
            #endregion
        }
        #endregion


        #region Constructing


        /// <summary>
        /// The writer argument is never used, which is why AddChild can call this with null; the
        /// method only resolves the path and stores the result in sectionElement.
        /// </summary>
        public override void GetAttributes(AttributeWriter writer) {
            #region Implementation
            this.configurationHost = ConfigurationHost.GetInstance(this.Context);

            string appHost = null, ruleName = null, realPath = null, sectionPath = null;

            //parse out the name of the apphost as everything before the first "]"
            if (this.path.Length > 1 && this.path[0] == '[') {
                // Ordinal search for the first ']'; the host is the text between '[' and that
                // bracket, e.g. "[MACHINE/WEBROOT]a/b" gives appHost "MACHINE/WEBROOT" and
                // realPath "a/b".
                int closeBracketIdx = this.path.IndexOf("]", StringComparison.Ordinal);
                if (closeBracketIdx == -1) {
                    throw new Microsoft.Web.Deployment.DeploymentException(StringResources.InvalidSectionPath);
                }

                appHost = this.path.Substring(1, closeBracketIdx - 1);
                realPath = this.path.Substring(closeBracketIdx + 1);
            }
            else {
                // With no bracket prefix, a fixed app host path is used and the whole path is the
                // section path; a one-character path "[" also lands here because of the length
                // test.
                appHost = "MACHINE/WEBROOT/APPHOST";
                realPath = this.path;
            }

            // The first entry in SectionPaths that is a case-insensitive prefix of realPath and
            // ends on a boundary wins, so the order of SectionPaths decides overlaps.
            foreach (string locationTag in configurationHost.SectionPaths) {

                if (realPath.StartsWith(locationTag, StringComparison.OrdinalIgnoreCase)) {
                    // They asked for the whole section
                    if (realPath.Length == locationTag.Length) {
                        ruleName = realPath;
                        break;
                    }

                    // The prefix has to end at a '/' to count: with entry "a/b", the path "a/bc"
                    // is skipped, while "a/b/c" gives ruleName "a/b" and sectionPath "c".
                    if (realPath[locationTag.Length] == '/') {
                        ruleName = realPath.Substring(0, locationTag.Length);
                        sectionPath = realPath.Substring(locationTag.Length + 1);
                        break;
                    }
                }
            }

            if (ruleName == null) {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.UnrecognizedSection, realPath);
            }

            // Whole-section requests stop after this fetch; only a trailing sub-path goes on to
            // the XPath step.
            ConfigurationElement2 section = this.configurationHost.AdminManager.GetAdminSection(ruleName, appHost);
            ElementProvider element = this.CreateElementProvider(section);

            if (sectionPath == null) {
                this.sectionElement = element;
                return;
            }

            XPathExpression expression = XPathExpression.Compile(sectionPath);
            // Only expressions that yield nodes pass; "count(x)" yields a Number and is rejected
            // here. A syntax error has already thrown from Compile.
            if (expression.ReturnType != XPathResultType.NodeSet &&
                expression.ReturnType != XPathResultType.Navigator) {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.XPathMustSelectElement, sectionPath);
            }

            SyncItem o = this.CreateSyncItem(element);
            XPathNavigator parent = o.CreateNavigator();
            // Moves the navigator off its root to the first child, so the expression is evaluated
            // from there and not from the root.
            parent.MoveToFirstChild();

            // Only the first match is used; any further matches are ignored.
            XPathNavigator x = parent.SelectSingleNode(expression);
            if (x == null) {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.NoXPathMatch, sectionPath);
            }

            // The navigator's nodes wrap SyncItems, so the matched node's provider becomes the
            // child; the cast requires that provider to be an ElementProvider.
            o = (SyncItem)x.UnderlyingObject;
            this.sectionElement = (ElementProvider)o.Provider;
            #endregion
        }

        /// <summary>
        /// The section (or the element the XPath picks) is the node's one child.
        /// </summary>
        public override IEnumerable<ProviderBase> GetChildProviders() {
            // Holds a null entry if GetAttributes has not run yet.
            return new ProviderBase[] { this.sectionElement };
        }

        /// <summary>
        /// The section (or element) is written anew: the one there goes first.
        /// </summary>
        public override ProviderBase AddChild(SyncItem source, int position, bool whatIf) {
            // With whatIf set, nothing is cleared or re-resolved, and the current element comes
            // back unchanged.
            if (!whatIf) {
                this.sectionElement.Element.Clear();
                // Re-running the parse fetches the section again and re-resolves any XPath, so
                // sectionElement points at a new provider over the cleared data.
                this.GetAttributes(null);
            }
            return this.sectionElement;
        }
        #endregion
    }
}
