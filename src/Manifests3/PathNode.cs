/*
 * Builds an in-memory tree of slash-separated package paths over zip entry records, one node per
 * segment. The root carries an alias and its own record. EnsureNode adds missing segments,
 * FindNode looks them up, and CollectItems gathers the records of non-root nodes in pre-order
 * while keeping the total compressed size within 32-bit range. Nodes without a record borrow one
 * from the nearest ancestor through ResolvedItem, which Attributes and Digest both read.
 */
using Microsoft.Web.Deployment;
using System;
using System.Collections.Generic;
using System.IO;
using Deployment.Resources;
using Keys;

namespace Manifests3
{
    internal class PathNode
    {
        private string name;
        private string source;
        private ZipArchive.ZipEntryRecord manifestItem;
        private SortedList<string, PathNode> children;
        private PathNode parent;
#region Constructors
        public PathNode(string alias, string path) : this(true, null, alias, path)
        {
            // Only the root gets a record at construction, and ResolvedItem of its descendants
            // falls back to that record.
            this.ManifestItem = new ZipArchive.ZipEntryRecord(alias);
        }

        public PathNode(PathNode parent, string root, string path) : this(false, parent, root, path)
        {
        }

        private PathNode(bool isRootNode, PathNode parent, string root, string path)
        {
            if(!isRootNode) this.parent = parent;

            this.name = root;
            this.source = path;
            // Child names compare ordinally while ignoring case, so "Bin" and "bin" are one child,
            // and children stay sorted in that order.
            this.children = new SortedList<string, PathNode>(StringComparer.OrdinalIgnoreCase);
        }
#endregion

#region Publics
        public PathNode Parent
        {
            get { return this.parent; }
        }
        
        public string FullPath
        {
            // The root's name is left out of deeper paths. With root "pkg", child "a" and
            // grandchild "b", b gives "a/b", a gives "a" and the root gives "pkg".
            get
            {
                if(this.parent != null && this.parent.Parent != null) return this.parent.FullPath + "/" + this.name;
                return this.name;
            }
        }
#endregion

#region Private methods
        /// <summary>
        /// "." means this node. Trailing slashes are trimmed, so "a/b/" is looked up as "a" and
        /// then "b". The method returns null at the first segment that is missing.
        /// </summary>
        public PathNode FindNode(string path)
        {
            if(string.Equals(".", path, StringComparison.Ordinal)) return this;

            path = path.TrimEnd('/');
            string remaining = path;
            string rest;
            string segment;
            PathNode current = this;


            do
            {
                int num = remaining.IndexOf('/');         
                if(num == -1)
                {
                    segment = remaining;
                    rest = null;
                }
                else
                {
                    segment = remaining.Substring(0, num);
                    rest = remaining.Substring(num + 1);
                }
            PathNode child = null;
                current.children.TryGetValue(segment, out child);

                if(child == null) return null;

                current = child;
                remaining = rest;

            } while(rest != null);

            return current;
        }

        /// <summary>
        /// Walks the path like FindNode but creates missing segments. Created intermediate nodes
        /// get source "dirPath" and the last node gets sourcePath; for example, "a/b" on an empty
        /// node creates a (dirPath) and b (sourcePath) and returns b. Existing intermediate nodes
        /// are reused. An existing last node is returned with its old source, unless throwIfExists
        /// makes the call throw.
        /// </summary>
        public PathNode EnsureNode(string path, string sourcePath, bool throwIfExists)
        {
            if(string.Equals(path, ".", StringComparison.Ordinal)) return this;

            path = path.TrimEnd('/');
            string remaining = path;
            string rest;
            string segment;
            PathNode child = null;
            PathNode current = this;

            do
            {
                int num = remaining.IndexOf('/');
                if(num == -1)
                {
                    segment = remaining;
                    rest = null;
                }
                else
                {
                    segment = remaining.Substring(0, num);
                    rest = remaining.Substring(num + 1);
                }

                child = null;

                current.children.TryGetValue(segment, out child);
                if(child == null)
                {
                    string pathComponent;
                    if(rest != null)
                    {
                        pathComponent = "dirPath";
                    }
                    else
                    {
                        pathComponent = sourcePath;
                    }

                    child = new PathNode(current, segment, pathComponent);

                    current.children.Add(segment, child);
                }
                else if(rest == null && throwIfExists)
                {
                    throw new DeploymentException(StringResources.IO_AlreadyExists_Name, new object[] { path });
                }

                current = child;
                remaining = rest;

            } while(rest != null);

            return child;
        }

        public void CollectItems(List<ZipArchive.ZipEntryRecord> items)
        {
            // Starts one running total at zero for the whole traversal.
            Int64 num = 0L;
            this.CollectItems(items, ref num);
        }
        
        // Pre-order traversal
        private void CollectItems(List<ZipArchive.ZipEntryRecord> items, ref Int64 totalSize)
        {
            // The root is skipped even though it has a record. Nodes without their own record add
            // nothing, but their children are still visited.
            if(this.manifestItem != null && this.parent != null)
            {
                totalSize += this.manifestItem.CompressedSize;
                // The sum is checked before the item is added. The item that pushes the total past
                // 4294967295 is therefore not collected, and the throw ends the walk.
                if(totalSize > UInt32.MaxValue)
                {
                    throw new zg.DeployException(KeyCode.PackageTooLarge, StringResources.ZipPackageTooLarge, StringResources.ZipPackageTooLarge);
                }
                items.Add(this.manifestItem);
            }

            // Children come in their case-insensitive sorted order, so each parent is listed
            // before its children, and siblings follow that order.
            foreach(PathNode node in this.children.Values)
            {
                node.CollectItems(items, ref totalSize);
            }
        }

#endregion

#region Properties
        public string Name
        {
            get { return this.name; }
        }

        public ZipArchive.ZipEntryRecord ManifestItem
        {
            get { return this.manifestItem; }
            set { this.manifestItem = value; }
        }

        public FileAttributes Attributes
        {
            get { return this.ResolvedItem.Attributes; }
        }

        public SortedList<string, PathNode> Children
        {
            get { return this.children; }
        }

        public string Source
        {
            get { return this.source; }
        }

        public string Digest
        {
            get { return this.ResolvedItem.ReadSecurityDescriptor(); }
        }

        /// <summary>
        /// Uses this node's record when it is set, and otherwise recurses to the parent's. It
        /// throws with FullPath only when a node without a parent has no record.
        /// </summary>
        public ZipArchive.ZipEntryRecord ResolvedItem
        {
            get
            {
                ZipArchive.ZipEntryRecord item;
                if(this.manifestItem != null)
                {
                    item = this.manifestItem;
                    return item;
                }

                if(this.parent != null)
                {
                    item = this.parent.ResolvedItem;
                }
                else
                {
                    throw new DeploymentException(StringResources.InvalidObjectPath, new object[] { this.FullPath });
                }

                return item;

            }
        }
        #endregion

    }
}
