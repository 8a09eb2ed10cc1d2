/*
 * Subclasses decide per attribute what to expose through GetFilteredAttributeData and what stream
 * to return through GetFilteredStream. CollectFilteredAttributes must run before GetAttributes,
 * because GetAttributes only replays the list that CollectFilteredAttributes fills. The source's
 * key attribute is held aside and returned from CreateKeyAttributeData. Provider name, resolver
 * and flags come from the wrapped item, while navigator, required flag and declared parameters
 * come from that item's Package.
 */
namespace FilteredAttributes
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.XPath;
    using SettingsBase;

    /// <summary>
    /// Wraps a sync item and exposes a filtered set of its attributes.
    /// </summary>
    internal abstract class FilteredAttributeSource : SettingsBaseType
    {
        private ml.ConfigAttribute _newKey;
        private fy.SyncItem _source;
        protected abstract nb.AttributeData GetFilteredAttributeData(fy.SyncItem source, ml.ConfigAttribute key);
        protected abstract Stream GetFilteredStream();

        private List<nb.AttributeData> _attributes = new List<nb.AttributeData>();

        protected FilteredAttributeSource(fy.SyncItem source) : base(source.Context)
        {
            _source = source;
            // The key attribute is captured here and excluded when attributes are collected.
            _newKey = source.KeyAttribute;
        }

        protected void CollectFilteredAttributes()
        {
            fy.SyncItem source = InternalSource;

            foreach (ml.ConfigAttribute sourceKey in source.Attributes)
            {
                // With no key attribute every source attribute is offered. Otherwise the key is
                // skipped by name, and a null result from the subclass drops that attribute.
                if (_newKey == null || sourceKey.Name != _newKey.Name)
                {
                    nb.AttributeData newAttribute = GetFilteredAttributeData(source, sourceKey);
                    if (newAttribute != null)
                    {
                        // The list is never cleared, so calling CollectFilteredAttributes twice
                        // adds each attribute twice.
                        _attributes.Add(newAttribute);
                    }
                }
            }
        }

        public override void GetAttributes(aab.AttributeWriter adder)
        {
            foreach (nb.AttributeData attributeData in _attributes)
            {
                adder.Add(attributeData);
            }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            // Returns null when the source had no key attribute, and otherwise returns the
            // captured key converted to AttributeData.
            return (_newKey == null ? null : (nb.AttributeData)_newKey);
        }

        public override String ProviderName { get { return InternalSource.Name; } }
        public override dk.ObjectResolver GetObjectResolver() { return InternalSource.Provider.GetObjectResolver(); }
        public override Access.AccessFlags EntryFlags { get { return InternalSource.Flags; } }

        public override Stream GetStream()
        {
            return GetFilteredStream();
        }

        public override XPathNavigator Navigator { get { return InnerSource.Navigator; } }
        public override bool IsRequired { get { return InnerSource.IsRequired; } }
        public override qk.AccessControlList Definition { get { return InnerSource.Definition; } }
        public override void UpdateDeclaredParameters(qk.AccessControlList value) { InnerSource.UpdateDeclaredParameters(value); }

        public SettingsBaseType InnerSource { get { return InternalSource.Package; } }

        private fy.SyncItem InternalSource { get { return _source; } }
    }
}
