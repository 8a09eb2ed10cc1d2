/*
 * Base for providers whose content is a fixed XML string. Create parses XmlText with the helper's
 * reader settings and no resolver, moves to the first top-level node and wraps it in an
 * XmlConfigProvider under this provider's name. Derived classes supply XmlText and ResourceKey,
 * and DisplayName returns ResourceKey unchanged.
 */
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Deployment.Resources;
using Deployment.Session;
using Providers4;
using XmlUtilities;

namespace App.XmlProviders
{
	internal abstract class XmlProviderBase : yb.ProviderBase
	{
		protected abstract string XmlText { get; }
		protected abstract string ResourceKey { get; }

		public override string DisplayName
		{
			get { return ResourceKey; }
		}

		/// <summary>
		/// Call to load a preloaded xml.
		/// </summary>
		protected override acp.ProviderBase Create(ProviderInfo instance, DeploymentContext syncContext)
		{
            acp.ProviderBase baseObject;
            using(StringReader reader = new StringReader(this.XmlText))
            {
                using(XmlReader xmlReader = XmlReader.Create(reader, XmlHelper.CreateSafeReaderSettings()))
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    // With no XmlResolver, the document fetches no external entities or DTDs while
                    // loading.
                    doc.XmlResolver = null;
                    doc.Load(xmlReader);
                    XPathNavigator nav = doc.CreateNavigator();
                    // From the root this reaches the first top-level node, which is the document
                    // element unless a comment or processing instruction comes before it.
                    nav.MoveToFirstChild();
                    baseObject = new ks.XmlConfigProvider(instance, syncContext, nav, this.Name);
                }
            }
            // The provider works on the loaded document, not on the readers, so returning it after
            // they are disposed is fine.
            return baseObject;
		}

		public override string Description
		{
            get { return StringResources.ProviderFriendlyNameBaseManifest; }
		}
	}
}
