using System.IO;
using Access;
using fy;
using ml;
using ur;

namespace ul
{
    /// <summary>
    /// Stands for a source object whose content a parameter entry rewrote into a temporary file:
    /// it keeps the object's name, path, key and attributes, and reads its content, and its size,
    /// from the file.
    /// </summary>
    internal class FileContentProvider : acp.ProviderBase
    {
        private readonly SyncItem _source;
        private readonly TempFile _content;

        internal FileContentProvider(SyncItem source, TempFile content)
            : base(source.ProviderInfo, source.Context)
        {
            _source = source;
            _content = content;
        }

        public override string ProviderName
        {
            get { return _source.Name; }
        }

        public override string Path
        {
            get { return _source.Path; }
        }

        /// <summary>
        /// Another parameter entry may rewrite the content again.
        /// </summary>
        public override bool IsParameterizable
        {
            get { return _source.Provider.IsParameterizable; }
        }

        public override AccessFlags EntryFlags
        {
            get { return _source.Flags; }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            return (nb.AttributeData)_source.KeyAttribute;
        }

        /// <summary>
        /// The source's attributes, with size the length of the rewritten content.
        /// </summary>
        public override void GetAttributes(aab.AttributeWriter writer)
        {
            foreach (ConfigAttribute attribute in _source.Attributes)
            {
                if (_source.KeyAttribute != null && attribute.Name == _source.KeyAttribute.Name)
                {
                    continue;
                }
                if (attribute.Name == "size")
                {
                    using (Stream content = _content.GetFileReadStream())
                    {
                        writer.Add(new nb.AttributeData(attribute.Name, content.Length, attribute.Kind));
                    }
                    continue;
                }
                writer.Add(new nb.AttributeData(attribute.Name, attribute.Value, attribute.Kind));
            }
        }

        public override dk.ObjectResolver GetObjectResolver()
        {
            return _source.Provider.GetObjectResolver();
        }

        public override Stream GetStream()
        {
            return _content.GetFileReadStream();
        }
    }
}
