using System.Xml;
using Deployment.Session;

namespace ds
{
    internal class ManifestRule : acl.LocationElement, FilterEntry
    {
        private readonly string _host;

        public ManifestRule(XmlElement element, DeploymentContext context, string host)
            : base(element, context)
        {
            _host = host;
        }

        public string Name
        {
            get { return Node.Name; }
        }

        public override string ProviderName
        {
            get { return Node.Name; }
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            foreach (XmlAttribute attribute in Node.Attributes)
            {
                writer.Add(new nb.AttributeData(attribute.Name, attribute.Value));
            }
        }

        /// <summary>
        /// The whitespace that puts an element appended to parent on a line of its own, indented
        /// as the parent's first child is: a new line with that indent before it, and a new line
        /// with the parent's own indent after it.
        /// </summary>
        internal static void GetWhitespaceForInsert(XmlElement parent, out XmlWhitespace newLine, out XmlWhitespace space)
        {
            string childIndent = "\r\n  ";
            XmlWhitespace first = parent.FirstChild as XmlWhitespace;
            if (first != null)
            {
                childIndent = first.Value;
            }
            string parentIndent = childIndent.Length > 2 ? childIndent.Substring(0, childIndent.Length - 2) : "\r\n";
            newLine = parent.OwnerDocument.CreateWhitespace(childIndent);
            space = parent.OwnerDocument.CreateWhitespace(parentIndent);
        }
    }
}
