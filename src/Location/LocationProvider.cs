using System.Collections.Generic;
using System.Xml;
using aab;
using Access;
using acl;
using acp;
using ds;
using fy;
using nb;

namespace Location
{
    /// <summary>
    /// Wraps a an objectProvider that may belong to more than one "path"
    /// This will correctly construct the a path, based on the paths provided by the object provider.
    /// </summary>
    class LocationProvider : ProviderBase
    {
        LocationElement _objectProvider;
        string _pathTag;

        public LocationProvider(LocationElement objectProvider, string path)
            : base(objectProvider.Context)
        {
            _objectProvider = objectProvider;
            _pathTag = path;
        }

        /// <summary>
        /// Gets the attributes in the objectprovider, excluding path (which will be re-constructed)
        /// </summary>
        public override void GetAttributes(AttributeWriter writer)
        {
            foreach (XmlAttribute xmlAttribute in _objectProvider.Node.Attributes)
            {
                // The stored "path" is skipped because Add writes the path tag back after the
                // wrapped provider adds itself.
                if (xmlAttribute.Name != "path")
                {
                    writer.Add(new AttributeData(xmlAttribute.Name, xmlAttribute.Value));
                }
            }
        }

        public override IEnumerable<ProviderBase> GetChildProviders()
        {
            return _objectProvider.GetChildProviders();
        }

        public override string ProviderName
        {
            get { return "locationTag"; }
        }

        /// <summary>
        /// Returns null, so this provider supplies no key attribute of its own.
        /// </summary>
        public override AttributeData CreateKeyAttributeData()
        {
            return null;
        }

        public override AccessFlags EntryFlags
        {
            get { return AccessFlags.IsExplicit; }
        }

        public override ProviderBase AddChild(SyncItem syncContext, int attributesToReadMax, bool allowUnknownAttributes)
        {
            return _objectProvider.AddChild(syncContext, attributesToReadMax, allowUnknownAttributes);
        }

        public override void Add(SyncItem syncContext, bool whatIf)
        {
            // The path attribute is set after the wrapped Add, so it overrides whatever path that
            // call left on the node.
            _objectProvider.Add(syncContext, whatIf);
            _objectProvider.Node.SetAttribute("path", _pathTag);
        }

        /// <summary>
        /// Update is handled as a full Add, which also rewrites the path attribute.
        /// </summary>
        public override void Update(SyncItem syncContext, bool whatIf)
        {
            Add(syncContext, whatIf);
        }

        public override void Delete(bool whatIf)
        {
            _objectProvider.Delete(whatIf);
        }
    }
}
