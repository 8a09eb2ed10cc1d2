using System.Collections.Generic;
using ds;
using Manifests2;

namespace PathTree2
{
    /// <summary>
    /// A node in a tree of slash-separated paths that holds filter rules. Child names are compared
    /// ordinally and case-insensitively.
    /// </summary>
    internal class PathNode
    {
        private PathNode _parent;
        private string _entryName;
        private Dictionary<string, PathNode> _childNodes;
        private List<FilterEntry> _locationEntries;
        private List<FilterEntry> _ruleEntries;
        private ManifestDocument _ruleSet;

        public PathNode(ManifestDocument ruleSet, PathNode parent, string entryName)
        {
            _ruleSet = ruleSet;
            _parent = parent;
            _entryName = entryName;

            _childNodes = new Dictionary<string, PathNode>(System.StringComparer.OrdinalIgnoreCase);
            _locationEntries = new List<FilterEntry>();
            _ruleEntries = new List<FilterEntry>();
        }

        public PathNode FindOrCreate(string path, bool allowAdd)
        {
            // This exact, case-sensitive check on the whole path returns the root itself when the
            // path is the root's own name.
            if (_parent == null && _entryName == path)
            {
                return this;
            }

            // Split the path at the first path seperator. If
            // there is no seperator then the current path
            // element will be the remaining path.
            PathNode matchingNode = null;
            string currentPathElement;
            string remainingPath = null;

            int separatorIndex = path.IndexOf("/", System.StringComparison.Ordinal);
            if (separatorIndex != -1)
            {
                currentPathElement = path.Substring(0, separatorIndex);
                remainingPath = path.Substring(separatorIndex + 1);
                // A trailing slash, as in "a/", is treated as plain "a".
                if (string.IsNullOrEmpty(remainingPath))
                {
                    remainingPath = null;
                }
            }
            else
            {
                currentPathElement = path;
            }

            // attempt to get the node.
            _childNodes.TryGetValue(currentPathElement, out matchingNode);

            // if requested create the node provided one doesn't already exist
            if (matchingNode == null & allowAdd)
            {
                matchingNode = new PathNode(_ruleSet, this, currentPathElement);
                _childNodes.Add(currentPathElement, matchingNode);
            }

            // if we have a matching node and there is
            // more path left, continue down the tree
            if (remainingPath != null && matchingNode != null)
            {
                matchingNode = matchingNode.FindOrCreate(remainingPath, allowAdd);
            }

            return matchingNode;
        }

        /// <summary>
        /// Traverses the tree in a pre-order fashion accumulating nodes in a list
        /// </summary>
        /// <param name="list">the list to accumulate nodes in</param>
        public void CollectNodes(List<PathNode> list)
        {
            list.Add(this);

            Dictionary<string, PathNode>.ValueCollection.Enumerator en = _childNodes.Values.GetEnumerator();
            try
            {
                while (en.MoveNext())
                {
                    en.Current.CollectNodes(list);
                }
            }
            finally
            {
                en.Dispose();
            }
        }

        public void AddRule(FilterEntry entry)
        {
            // Entries named location are kept apart from all other rules.
            if (entry.Name == "location")
            {
                _locationEntries.Add(entry);
            }
            else
            {
                _ruleEntries.Add(entry);
            }
        }

        /// <summary>
        /// The objects of this node: its rules, and its locations each as a location provider
        /// with this node's path.
        /// </summary>
        public IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            foreach (FilterEntry entry in _ruleEntries)
            {
                yield return (acp.ProviderBase)entry;
            }
            foreach (FilterEntry entry in _locationEntries)
            {
                yield return new Location.LocationProvider((acl.LocationElement)entry, FullPath);
            }
        }

        public string FullPath
        {
            get
            {
                if (_parent == null)
                {
                    return _entryName;
                }
                else
                {
                    // A root with an empty name adds no leading slash. For example, a child "b" of
                    // "a" under an empty root gives "a/b". The path is rebuilt recursively on
                    // every call.
                    if (string.IsNullOrEmpty(_parent.FullPath))
                    {
                        return _entryName;
                    }
                    else
                    {
                        return _parent.FullPath + "/" + _entryName;
                    }
                }
            }
        }

        public ManifestDocument RuleSet
        {
            get
            {
                return _ruleSet;
            }
        }
    }
}
