namespace PathTree
{
  using System;
  using System.Collections.Generic;
  using Delimiters;
  using ze;

  internal class PathTreeNode
  {
    private string nodeValue;
    private ContentRootEmptyMessage childMapping;
    private SortedList<string, PathTreeNode> children = new SortedList<string, PathTreeNode>(StringComparer.OrdinalIgnoreCase);

    public PathTreeNode()
    {
    }

    private PathTreeNode(string nodeValue, ContentRootEmptyMessage childMapping)
      : this()
    {
      this.nodeValue = nodeValue;
      this.childMapping = childMapping;
    }

    /// <summary>
    /// Adds a mapping to the tree.
    /// </summary>    
    public void Insert(ContentRootEmptyMessage vApp)
    {
      this.AddMapping(vApp.RelativePath, vApp);
    }

    /// <summary>
    /// Adds a mapping below this node.
    /// </summary>    
    private void AddMapping(string relativePath, ContentRootEmptyMessage vApp)
    {
      // The path splits only at the first backslash. For example, "A\B\C" becomes "A" and "B\C".
      string[] parts = relativePath.Split(PathSeparators.BackSlashChars, 2);

      // Get the child.
      PathTreeNode child = null;
      this.children.TryGetValue(parts[0], out child);

      if (child == null)
      {
        // If we can't find this child, create one.  It gets the mapping only if this is the last path part.
        child = new PathTreeNode(parts[0], (parts.Length == 1) ? vApp : null);
        this.children.Add(child.nodeValue, child);
      }

      // When a child already has a mapping, it covers this path too, so deeper or duplicate
      // inserts are dropped.
      if (child.childMapping == null)
      {
        if (parts.Length == 2)
        {
          // We're searching for path A\B.  The current node is A, and it has no childMapping.
          // Add child with rest of path and original vApp
          child.AddMapping(parts[1], vApp);
        }
        else
        {
          // We're searching for path A.  The current node is A, and it has no childMapping.
          // We'll create it as one.
          child.childMapping = vApp;

          // clear the children, the mapping covers them
          child.children.Clear();
        }
      }
    }

    /// <summary>
    /// Every message held in the tree, a parent's before its children's.
    /// </summary>
    public IEnumerable<ContentRootEmptyMessage> GetEntries()
    {
      if (this.childMapping != null)
      {
        yield return this.childMapping;
      }
      foreach (PathTreeNode child in this.children.Values)
      {
        foreach (ContentRootEmptyMessage entry in child.GetEntries())
        {
          yield return entry;
        }
      }
    }
  }
}
