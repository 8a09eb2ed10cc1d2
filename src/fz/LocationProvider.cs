using System.Collections.Generic;
using acp;
using Deployment.Session;
using fy;
using Interop.ConfigManagement;
using nb;
using pe;

namespace fz
{
    /// <summary>
    /// A location of the web server's configuration (the server level "" or a location path such
    /// as "Site A/app") as a synced object: keyed by its path, its children the sections it sets
    /// (and at the server level the section declarations first).
    /// </summary>
    internal class LocationProvider : ProviderBase
    {
        private readonly ConfigurationHost _host;
        private readonly ConfigurationDocument _document;
        private readonly IConfigManager _location;

        public LocationProvider(DeploymentContext context, ConfigurationHost host, ConfigurationDocument document, IConfigManager location)
            : base(context)
        {
            _host = host;
            _document = document;
            _location = location;
        }

        public override string ProviderName
        {
            get { return "location"; }
        }

        protected virtual string KeyPath
        {
            get { return _location.Name; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return new AttributeData("path", KeyPath, AttributeKind.Key);
        }

        /// <summary>
        /// The server level's section declarations (configSections).
        /// </summary>
        private ProviderBase Declarations
        {
            get { return new ConfigSectionGroups.ConfigSectionGroupProvider(Context, _host, _document.RootSectionGroup, null); }
        }

        /// <summary>
        /// The section declarations (at the server level), then the sections the location sets.
        /// </summary>
        public override IEnumerable<ProviderBase> GetChildProviders()
        {
            List<ProviderBase> sections = new List<ProviderBase>();
            if (_location.Name.Length == 0)
            {
                sections.Add(Declarations);
            }
            for (int i = 0; i < _location.Count; i++)
            {
                sections.Add(new Sections2.SectionProvider(Context, _host, _location, _location[i]));
            }
            return sections;
        }

        public override ProviderBase AddChild(SyncItem source, int position, bool whatIf)
        {
            if (source.Name == "configSections" && _location.Name.Length == 0)
            {
                return Declarations;
            }
            if (source.Name != "section")
            {
                return null;
            }
            return new Sections2.SectionProvider(Context, _host, _location, _location.AddConfigSection(source.KeyAttribute.GetValue<string>()));
        }
    }
}
