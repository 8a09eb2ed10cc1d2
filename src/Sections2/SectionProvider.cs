using System.Collections.Generic;
using aab;
using acp;
using Deployment.Session;
using fy;
using fz;
using Interop.ConfigManagement;
using nb;
using Interop.MetadataAccess;

namespace Sections2
{
    /// <summary>
    /// Manages the overrideMode of one config section, keyed by section name. Every change is
    /// committed at once.
    /// </summary>
    internal class SectionProvider : ProviderBase
    {
        private ConfigurationHost _host;
        private IConfigManager _configManager;
        private ConfigurationElement2 _section;

        public SectionProvider(DeploymentContext context, ConfigurationHost host, IConfigManager configManager, ConfigurationElement2 section)
            : base(context)
        {
            _host = host;
            _configManager = configManager;
            _section = section;
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return new AttributeData("name", _section.NodeName);
        }

        public override void GetAttributes(AttributeWriter attrs)
        {
            attrs.Add(new AttributeData("overrideMode", (string)_section.GetMetadata("overrideMode")));
        }

        public override string ProviderName
        {
            get { return "section"; }
        }

        /// <summary>
        /// The section's content: its element, as the location sets it.
        /// </summary>
        public override IEnumerable<ProviderBase> GetChildProviders()
        {
            return new ProviderBase[] { new ElementProvider(Context, false, _host, null, _section) };
        }

        /// <summary>
        /// The section's element is written anew: the one there goes first.
        /// </summary>
        public override ProviderBase AddChild(SyncItem sourceObject, int position, bool whatIf)
        {
            if (!whatIf)
            {
                _section.Clear();
            }
            return new ElementProvider(Context, false, _host, null, _configManager[_section.NodeName]);
        }

        public override void Add(SyncItem sourceObject, bool whatIf)
        {
            // A what-if run writes and commits nothing.
            if (!whatIf)
            {
                _section.SetMetadata("overrideMode", sourceObject.Attributes["overrideMode"].GetValue<string>());
                _host.CommitChanges(Context.ConnectionState);
            }
        }

        public override void Update(SyncItem sourceObject, bool whatIf)
        {
            // Update is the same as Add: it sets overrideMode and commits.
            Add(sourceObject, whatIf);
        }

        public override void Delete(bool whatIf)
        {
            // Deletes by name through the config manager, then commits on the host so the deletion
            // is persisted; a what-if run does neither.
            if (!whatIf)
            {
                _configManager.DeleteConfigSection(_section.NodeName);
                _host.CommitChanges(Context.ConnectionState);
            }
        }
    }
}
