namespace ConfigSectionGroups
{
    using Deployment.Session;
    using SectionGroups;
    using Sections;

    /// <summary>
    /// Provider for one section group, or for the root configSections element when the group's Path
    /// is empty. Every change is committed through configHost straight away.
    /// </summary>
    internal class ConfigSectionGroupProvider : acp.ProviderBase
    {
        private ISectionGroup parentGroup;
        private ISectionGroup sectionGroup;
        private fz.ConfigurationHost configHost;

        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigSectionGroupProvider(DeploymentContext ctx, fz.ConfigurationHost state, ISectionGroup existingGroup, ISectionGroup parentGroup)
            : base(ctx)
        {
            this.configHost = state;
            this.sectionGroup = existingGroup;
            this.parentGroup = parentGroup;
        }

        /// <summary>
        /// Create xml node attributes for this provider
        /// </summary>
        /// <param name="element"></param>
        public override void GetAttributes(aab.AttributeWriter element)
        {
            // The type attribute is written only when the group has a Name; an empty Name writes
            // no attribute at all.
            if (!string.IsNullOrEmpty(sectionGroup.Name))
            {
                element.Add(new nb.AttributeData("type", sectionGroup.Name));
            }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            // The root group has no Path, so it gets no key attribute and null is returned.
            if (!string.IsNullOrEmpty(sectionGroup.Path))
            {
                return new nb.AttributeData("name", sectionGroup.Path);
            }
            return null;
        }

        public override string ProviderName
        {
            get {
                // An empty Path marks the root group, which is serialized as configSections
                // instead of sectionGroup.
                if (string.IsNullOrEmpty(sectionGroup.Path))
                {
                    return "configSections";
                }
                return "sectionGroup"; }
        }


        /// <summary>
        /// The root group has no parent and cannot be deleted, so the call does nothing when
        /// parentGroup is null.
        /// </summary>
        public override void Delete(bool isImplicit)
        {
            if (parentGroup != null)
            {
                this.parentGroup.DeleteSectionGroup(this.sectionGroup.Path);
                this.configHost.CommitChanges(Context.ConnectionState);
            }

        }


        /// <summary>
        /// The group's section groups, then its sections.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            System.Collections.Generic.List<acp.ProviderBase> children = new System.Collections.Generic.List<acp.ProviderBase>();
            for (int i = 0; i < this.sectionGroup.Count; i++)
            {
                children.Add(this.GetSectionGroupProvider(this.sectionGroup[i]));
            }
            for (int i = 0; i < this.sectionGroup.Sections.Count; i++)
            {
                children.Add(this.GetSectionProvider(this.sectionGroup.Sections[i]));
            }
            return children;
        }

        ConfigSectionGroupProvider GetSectionGroupProvider(ISectionGroup group)
        {
            return new ConfigSectionGroupProvider(this.Context, this.configHost, group, this.sectionGroup);
        }

        wy.SectionProvider GetSectionProvider(ISection section)
        {
            return new wy.SectionProvider(this.Context, this.configHost, section, this.sectionGroup);
        }

        /// <summary>
        /// Only sectionGroup and section children are handled; any other tag name returns null.
        /// </summary>
        public override acp.ProviderBase AddChild(fy.SyncItem tag, int position, bool simulate)
        {
            acp.ProviderBase retVal = null;
            if (tag.Name == "sectionGroup")
            {
                // The new group is created from the tag's name attribute. A tag without that
                // attribute fails on the lookup.
                ISectionGroup newGroup = this.sectionGroup.AddSectionGroup(tag.Attributes["name"].GetValue<string>());
                retVal = this.GetSectionGroupProvider(newGroup);
                // The child provider applies the tag's own attributes before the commit below.
                retVal.Add(tag, simulate);
                this.configHost.CommitChanges(Context.ConnectionState);
            }
            else if (tag.Name == "section")
            {
                ISection section = this.sectionGroup.Sections.AddSection(tag.Attributes["name"].GetValue<string>());
                retVal = this.GetSectionProvider(section);
                retVal.Add(tag, simulate);
                this.configHost.CommitChanges(Context.ConnectionState);
            }

            return retVal;
        }

        /// <summary>
        /// Update and Add do the same work here: they set the group type when the tag carries one.
        /// </summary>
        public override void Update(fy.SyncItem tag, bool isImplicit)
        {
            Add(tag, isImplicit);
        }

        public override void Add(fy.SyncItem tag, bool isImplicit)
        {
            ml.ConfigAttribute tagValue;
            // A tag without a type attribute leaves the group unchanged and commits nothing.
            if (tag.Attributes.TryGetValue("type", out tagValue))
            {
                this.sectionGroup.Name = tagValue.GetValue<string>();
                this.configHost.CommitChanges(Context.ConnectionState);
            }
        }
    }
}
