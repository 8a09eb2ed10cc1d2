namespace Microsoft.Web.Deployment.DeploymentNavigator
{
  using System;
  using System.Collections.Generic;
  using System.Xml.XPath;
  using fy;
  using ml;

  /// <summary>
  /// A position in the XML view of a sync item: each item is an element named after its kind,
  /// its attributes are the element's attributes, and its children are child elements. Moving to
  /// an element gives a new cursor; moving among attributes moves this one. Every node's
  /// underlying object is the sync item it belongs to.
  /// </summary>
  internal class NavigatorCursor : IDisposable
  {
    private readonly SyncItem item;
    private readonly NavigatorCursor parent;
    private readonly int index;
    private List<SyncItem> children;
    private List<ConfigAttribute> attributes;
    private int attributeIndex = -1;

    internal NavigatorCursor(SyncItem item, NavigatorCursor parent, int index)
    {
      this.item = item;
      this.parent = parent;
      this.index = index;
    }

    internal NavigatorCursor(NavigatorCursor other)
      : this(other.item, other.parent, other.index)
    {
      this.children = other.children;
      this.attributes = other.attributes;
      this.attributeIndex = other.attributeIndex;
    }

    internal object UnderlyingObject
    {
      get { return this.item; }
    }

    internal XPathNodeType NodeType
    {
      get { return this.attributeIndex < 0 ? XPathNodeType.Element : XPathNodeType.Attribute; }
    }

    internal string LocalName
    {
      get { return this.attributeIndex < 0 ? this.item.Name : this.Attributes[this.attributeIndex].Name; }
    }

    /// <summary>
    /// An attribute's value is its text; an element's value is empty.
    /// </summary>
    internal string Value
    {
      get
      {
        if (this.attributeIndex < 0)
        {
          return string.Empty;
        }
        ConfigAttribute attribute = this.Attributes[this.attributeIndex];
        return attribute.Value == null ? string.Empty : attribute.Value.ValueText;
      }
    }

    internal bool IsEmptyElement
    {
      get { return this.attributeIndex >= 0 || this.Children.Count == 0; }
    }

    internal bool HasAttributes
    {
      get { return this.attributeIndex < 0 && this.Attributes.Count > 0; }
    }

    private List<ConfigAttribute> Attributes
    {
      get
      {
        if (this.attributes == null)
        {
          this.attributes = new List<ConfigAttribute>(this.item.Attributes);
        }
        return this.attributes;
      }
    }

    private List<SyncItem> Children
    {
      get
      {
        if (this.children == null)
        {
          this.children = new List<SyncItem>(this.item.GetChildren());
        }
        return this.children;
      }
    }

    internal bool MoveToFirstAttribute()
    {
      if (this.attributeIndex >= 0 || this.Attributes.Count == 0)
      {
        return false;
      }
      this.attributeIndex = 0;
      return true;
    }

    internal bool MoveToNextAttribute()
    {
      if (this.attributeIndex < 0 || this.attributeIndex + 1 >= this.Attributes.Count)
      {
        return false;
      }
      this.attributeIndex++;
      return true;
    }

    internal NavigatorCursor MoveToNext()
    {
      return this.SiblingAt(this.index + 1);
    }

    internal NavigatorCursor MoveToPrevious()
    {
      return this.SiblingAt(this.index - 1);
    }

    internal NavigatorCursor MoveToFirst()
    {
      return this.SiblingAt(0);
    }

    internal NavigatorCursor MoveToFirstChild()
    {
      if (this.attributeIndex >= 0 || this.Children.Count == 0)
      {
        return null;
      }
      return new NavigatorCursor(this.Children[0], this, 0);
    }

    /// <summary>
    /// From an attribute, the element that holds it; from an element, its parent, or null at the
    /// sync item itself.
    /// </summary>
    internal NavigatorCursor MoveToParent()
    {
      if (this.attributeIndex >= 0)
      {
        NavigatorCursor element = new NavigatorCursor(this);
        element.attributeIndex = -1;
        return element;
      }
      return this.parent;
    }

    internal bool IsSamePosition(NavigatorCursor other)
    {
      return other != null && ReferenceEquals(other.item, this.item) && other.attributeIndex == this.attributeIndex;
    }

    private NavigatorCursor SiblingAt(int siblingIndex)
    {
      if (this.attributeIndex >= 0 || this.parent == null || siblingIndex < 0 || siblingIndex >= this.parent.Children.Count)
      {
        return null;
      }
      return new NavigatorCursor(this.parent.Children[siblingIndex], this.parent, siblingIndex);
    }

    public void Dispose()
    {
      if (this.children != null && this.parent == null)
      {
        foreach (SyncItem child in this.children)
        {
          child.Dispose();
        }
      }
    }
  }
}
