using System.Xml;
using Deployment.Session;

namespace acl
{
    /// <summary>
    /// An object provider over one element of a manifest document, which a location provider
    /// wraps to give it the path of its location.
    /// </summary>
    internal abstract class LocationElement : acp.ProviderBase
    {
        private readonly XmlElement _node;

        protected LocationElement(XmlElement node, DeploymentContext context)
            : base(context)
        {
            _node = node;
        }

        /// <summary>
        /// The manifest element the provider reads and writes.
        /// </summary>
        public XmlElement Node
        {
            get { return _node; }
        }
    }
}
