using System.Collections.Generic;

namespace dd
{
    /// <summary>
    /// An object described for a package manifest without a provider behind it: its element name,
    /// key, attributes, flags, content path, resolver and children. SettingsElement.WriteElement
    /// writes it as a manifest element.
    /// </summary>
    public class IManifestObject
    {
        private readonly List<nb.AttributeData> _attributes = new List<nb.AttributeData>();
        private readonly List<IManifestObject> _children = new List<IManifestObject>();

        public IManifestObject(string typeName)
            : this(null, typeName)
        {
        }

        public IManifestObject(Providers4.ProviderInfo providerOptions, string typeName)
        {
            ProviderOptions = providerOptions;
            TypeName = typeName;
        }

        public string TypeName { get; set; }

        public Providers4.ProviderInfo ProviderOptions { get; set; }

        public nb.AttributeData KeyAttribute { get; set; }

        public List<nb.AttributeData> Attributes
        {
            get { return _attributes; }
        }

        public string LinkName { get; set; }

        public Access.AccessFlags Flags { get; set; }

        public string StreamRelativePath { get; set; }

        public dk.ObjectResolver Resolver { get; set; }

        public List<IManifestObject> Children
        {
            get { return _children; }
        }
    }
}
