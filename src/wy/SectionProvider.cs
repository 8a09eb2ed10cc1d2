/*
 * Exposes one configuration section declaration as a sync provider named section, keyed by the
 * section's Id. Reading reports those of the four declaration attributes that are non-empty; Add
 * overwrites all four from the source item and Delete removes the section from its group, and both
 * commit through the configuration host at once unless whatIf is set.
 */
using acp;
using Deployment.Session;
using fy;
using fz;
using ml;
using nb;
using pe;
using SectionGroups;
using Sections;

namespace wy
{
    /// <summary>
    /// A section declaration in configSections or a sectionGroup, keyed by its name: its
    /// overrideModeDefault, allowDefinition, allowLocation and type. Every change is committed at
    /// once.
    /// </summary>
    internal class SectionProvider : ProviderBase
    {
        private readonly ConfigurationHost _host;
        private readonly ISection _section;
        private readonly ISectionGroup _group;

        public SectionProvider(DeploymentContext context, ConfigurationHost host, ISection section, ISectionGroup group)
            : base(context)
        {
            _host = host;
            _section = section;
            _group = group;
        }

        public override string ProviderName
        {
            get { return "section"; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            // The section's Id is the key value, so items match on the name attribute.
            return new AttributeData("name", _section.Id, AttributeKind.Key);
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            Add(writer, "overrideModeDefault", _section.Mode);
            Add(writer, "allowDefinition", _section.Source);
            Add(writer, "allowLocation", _section.Target);
            Add(writer, "type", _section.Value);
        }

        private static void Add(aab.AttributeWriter writer, string name, string value)
        {
            // Empty values are left out, so an unset attribute is absent rather than empty.
            if (!string.IsNullOrEmpty(value))
            {
                writer.Add(new AttributeData(name, value));
            }
        }

        private static string Get(SyncItem source, string name)
        {
            ConfigAttribute attribute;
            // A missing attribute gives null.
            return source.Attributes.TryGetValue(name, out attribute) ? attribute.GetValue<string>() : null;
        }

        public override void Add(SyncItem source, bool whatIf)
        {
            // A what-if pass changes and commits nothing.
            if (whatIf)
            {
                return;
            }
            // All four are set, so an attribute the source lacks is set to null here.
            _section.Mode = Get(source, "overrideModeDefault");
            _section.Source = Get(source, "allowDefinition");
            _section.Target = Get(source, "allowLocation");
            _section.Value = Get(source, "type");
            _host.CommitChanges(Context.ConnectionState);
        }

        public override void Delete(bool whatIf)
        {
            if (!whatIf)
            {
                // The section is removed by Id from the group passed in, then the change is
                // committed.
                _group.Sections.DeleteSection(_section.Id);
                _host.CommitChanges(Context.ConnectionState);
            }
        }
    }
}
