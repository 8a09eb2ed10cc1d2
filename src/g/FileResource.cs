using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Deployment.Providers;
using hz;

namespace g
{
    /// <summary>
    /// A Dir resource of discovery.xml: its id and the sources (files and the XPath or pattern in
    /// them) that must all yield a value for it to be the one found.
    /// </summary>
    internal class FileResource : ProviderInfo
    {
        private readonly List<DatabaseSource> _sources = new List<DatabaseSource>();

        internal FileResource(XPathNavigator resource)
            : base(resource.GetAttribute("id", string.Empty), zs.ResourceType.Dir)
        {
            XPathNavigator child = resource.Clone();
            for (bool more = child.MoveToFirstChild(); more; more = child.MoveToNext())
            {
                if (child.NodeType == XPathNodeType.Element && child.Name == "source")
                {
                    _sources.Add(new DatabaseSource(child.Clone()));
                }
            }
        }

        internal List<DatabaseSource> Sources
        {
            get { return _sources; }
        }

        internal override bool IsEqual(ProviderInfo other)
        {
            FileResource resource = other as FileResource;
            return resource != null && string.Equals(resource.Name, Name, StringComparison.OrdinalIgnoreCase);
        }

        internal override List<string> GetParamList()
        {
            List<string> names = new List<string>();
            foreach (DatabaseSource source in _sources)
            {
                names.Add(source.Name);
            }
            return names;
        }
    }
}
