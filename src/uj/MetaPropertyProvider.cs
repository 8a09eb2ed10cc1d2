using System.Globalization;
using App.Attributes;

namespace uj
{
    /// <summary>
    /// A property of a metabase key as a synced object (metaProperty): the attributes that
    /// App.Attributes.SyncAttribute reads back from an item (name, propertyId, userType,
    /// attributes, dataType, value), written to and deleted from its key.
    /// </summary>
    internal class MetaPropertyProvider : acp.ProviderBase
    {
        internal const string MetaPropertyName = "metaProperty";

        private readonly MetaKeyProvider _key;
        private readonly SyncAttribute _property;

        public MetaPropertyProvider(MetaKeyProvider key, SyncAttribute property)
            : base(key.Info, key.Context)
        {
            _key = key;
            _property = property;
        }

        public override string ProviderName
        {
            get { return MetaPropertyName; }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            return new nb.AttributeData("name", _property.Name);
        }

        /// <summary>
        /// Its full path is its key's path followed by its name.
        /// </summary>
        public override dk.ObjectResolver GetObjectResolver()
        {
            return new Deployment.Paths.AbsolutePathProvider();
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            writer.Add(new nb.AttributeData("propertyId", _property.PropertyId.ToString(CultureInfo.InvariantCulture)));
            writer.Add(new nb.AttributeData("userType", _property.UserType.ToString(CultureInfo.InvariantCulture)));
            writer.Add(new nb.AttributeData("attributes", _property.Attributes.ToString()));
            writer.Add(new nb.AttributeData("dataType", _property.DataType.ToString()));
            writer.Add(new nb.AttributeData("value", _property.SerializeValueText()));
        }

        public override void Add(fy.SyncItem source, bool whatIf)
        {
            _key.WriteProperty(new SyncAttribute(source), whatIf);
        }

        public override void Delete(bool whatIf)
        {
            _key.DeleteProperty(_property.PropertyId, whatIf);
        }
    }
}
