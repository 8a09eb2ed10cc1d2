// Stand-in for the web server's configuration system (applicationHost.config), compiled into the
// program: the section declarations of <configSections>. A group's Path is its name ("" for
// configSections itself), its Name its type; a section's Id is its name, Mode its
// overrideModeDefault, Source its allowDefinition, Target its allowLocation and Value its type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AppHostAdmin
{
    internal class SectionGroup : SectionGroups.ISectionGroup
    {
        private readonly XmlElement _element;

        internal SectionGroup(XmlElement element)
        {
            _element = element;
        }

        private List<XmlElement> Children(string name)
        {
            return _element.ChildNodes.OfType<XmlElement>().Where(child => child.Name == name).ToList();
        }

        private static XmlElement Find(List<XmlElement> elements, object index)
        {
            string name = index as string;
            return name == null ? elements[Convert.ToInt32(index)] : elements.Find(element => element.GetAttribute("name") == name);
        }

        public uint Count
        {
            get { return (uint)Children("sectionGroup").Count; }
        }

        public SectionGroups.ISectionGroup this[object p0]
        {
            get { return new SectionGroup(Find(Children("sectionGroup"), p0)); }
        }

        public SectionCollections.ISectionCollection Sections
        {
            get { return new SectionCollection(this); }
        }

        public SectionGroups.ISectionGroup AddSectionGroup(string p0)
        {
            return new SectionGroup(Find(Children("sectionGroup"), p0) ?? Add("sectionGroup", p0));
        }

        internal XmlElement Add(string kind, string name)
        {
            XmlElement element = _element.OwnerDocument.CreateElement(kind);
            element.SetAttribute("name", name);
            return (XmlElement)_element.AppendChild(element);
        }

        internal void Delete(string kind, object index)
        {
            XmlElement element = Find(Children(kind), index);
            if (element != null)
            {
                _element.RemoveChild(element);
            }
        }

        public void DeleteSectionGroup(object p0)
        {
            Delete("sectionGroup", p0);
        }

        public string Path
        {
            get { return _element.GetAttribute("name"); }
        }

        public string Name
        {
            get { return _element.GetAttribute("type"); }
            set { _element.SetAttribute("type", value); }
        }

        private class SectionCollection : SectionCollections.ISectionCollection
        {
            private readonly SectionGroup _group;

            internal SectionCollection(SectionGroup group)
            {
                _group = group;
            }

            public uint Count
            {
                get { return (uint)_group.Children("section").Count; }
            }

            public Sections.ISection this[object p0]
            {
                get { return new Section(Find(_group.Children("section"), p0)); }
            }

            public Sections.ISection AddSection(string p0)
            {
                return new Section(Find(_group.Children("section"), p0) ?? _group.Add("section", p0));
            }

            public void DeleteSection(object p0)
            {
                _group.Delete("section", p0);
            }
        }

        private class Section : Sections.ISection
        {
            private readonly XmlElement _element;

            internal Section(XmlElement element)
            {
                _element = element;
            }

            private void Set(string name, string value)
            {
                if (string.IsNullOrEmpty(value))
                {
                    _element.RemoveAttribute(name);
                }
                else
                {
                    _element.SetAttribute(name, value);
                }
            }

            public string Id
            {
                get { return _element.GetAttribute("name"); }
            }

            public string Source
            {
                get { return _element.GetAttribute("allowDefinition"); }
                set { Set("allowDefinition", value); }
            }

            public string Target
            {
                get { return _element.GetAttribute("allowLocation"); }
                set { Set("allowLocation", value); }
            }

            public string Mode
            {
                get { return _element.GetAttribute("overrideModeDefault"); }
                set { Set("overrideModeDefault", value); }
            }

            public string Value
            {
                get { return _element.GetAttribute("type"); }
                set { Set("type", value); }
            }
        }
    }
}
