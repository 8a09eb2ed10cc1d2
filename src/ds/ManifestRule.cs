using System.Xml;
using Deployment.Session;

namespace ds
{
    /// <summary>
    /// One element of a manifest file, as a rule on the path its location names: the object the
    /// element describes, its attributes those of the object.
    /// </summary>
    internal class ManifestRule : acp.ProviderBase, FilterEntry
    {
        private readonly XmlElement _element;
        private readonly string _host;

        public ManifestRule(XmlElement element, DeploymentContext context, string host)
            : base(context)
        {
            _element = element;
            _host = host;
        }

        public string Name
        {
            get { return _element.Name; }
        }

        public override string ProviderName
        {
            get { return _element.Name; }
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            foreach (XmlAttribute attribute in _element.Attributes)
            {
                writer.Add(new nb.AttributeData(attribute.Name, attribute.Value));
            }
        }
    }
}
