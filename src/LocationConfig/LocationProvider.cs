namespace LocationConfig
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;
    using Deployment.Session;
    using PathTree2;

    /// <summary>
    /// Provider for a location element under one path node.
    /// </summary>
    internal class LocationProvider : acp.ProviderBase
    {
        private PathNode pathNode;
        private string locationPath;

        public LocationProvider(DeploymentContext context, PathNode cfg, string locationPath) : base(context)
        {
            this.pathNode = cfg;
            this.locationPath = locationPath;
        }

        public override IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            return this.pathNode.GetChildProviders();
        }

        public override string ProviderName
        {
            get { return "location"; }
        }

        /// <summary>
        /// Return an AttributeData object for the provider's key
        /// </summary>
        /// <returns></returns>
        public override nb.AttributeData CreateKeyAttributeData()
        {
            // remove this locations portion of the absolue location path
            // to get the davPath.
            string davPath = this.pathNode.FullPath.Substring(this.locationPath.Length).TrimStart(new char[] { '/' });
            return new nb.AttributeData("path", davPath);
        }


        public override acp.ProviderBase AddChild(fy.SyncItem tag, int position, bool simulate)
        {
            XmlDocument xmlDoc = this.pathNode.RuleSet.Document;
            XmlWhitespace nlWs = null;
            XmlWhitespace spaceWs = null;

            // The new element is wrapped in whitespace taken from the document so the indentation
            // stays consistent.
            ds.ManifestRule.GetWhitespaceForInsert(xmlDoc.DocumentElement, out nlWs, out spaceWs);

            // A locationTag sync item is stored as a location element; any other tag keeps its own
            // name.
            XmlElement sectionRef = xmlDoc.CreateElement(tag.Name == "locationTag" ? "location" : tag.Name);

            xmlDoc.DocumentElement.AppendChild(nlWs);
            xmlDoc.DocumentElement.AppendChild(sectionRef);
            xmlDoc.DocumentElement.AppendChild(spaceWs);

            ds.ManifestRule clr = new ds.ManifestRule(sectionRef, this.Context, this.pathNode.RuleSet.SourcePath);
            // The rule is registered with the path node before a nested location provider is
            // created on top of it.
            this.pathNode.AddRule(clr);

            if (tag.Name == "locationTag")
            {
                global::Location.LocationProvider lp = new global::Location.LocationProvider(clr, this.pathNode.FullPath);
                lp.Add(tag, simulate);
                return lp;
            }
            return clr;
        }
    }
}
