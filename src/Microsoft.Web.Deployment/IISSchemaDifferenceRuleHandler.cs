using System.Collections.Generic;

namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// The element definitions that SchemaDifference.SchemaDifferenceRule blocks.
    /// </summary>
    internal static class IISSchemaDifferenceRuleHandler
    {
        internal class SchemaDefinition
        {
            private readonly string _elementName;
            private readonly List<string> _paths = new List<string>();

            public SchemaDefinition(string elementName)
            {
                _elementName = elementName;
            }

            public string ElementName
            {
                get { return _elementName; }
            }

            /// <summary>
            /// The element paths, each matched as a suffix of an item's path.
            /// </summary>
            public List<string> Paths
            {
                get { return _paths; }
            }
        }
    }
}
