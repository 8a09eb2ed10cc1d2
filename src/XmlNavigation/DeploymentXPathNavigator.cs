/*
 * Exposes a sync item to XPath by implementing XPathNavigator over NavigatorCursor objects. A
 * navigator with no cursor is at the document root. In that state most properties return empty or
 * false values and moves fail, except MoveToFirstChild, which creates a root cursor over the sync
 * item and steps onto it. Other moves ask the current cursor for a candidate and adopt it only
 * when it is not null, so a failed move leaves the position unchanged. Clone gives the copy its
 * own NavigatorCursor built from the current one.
 */
namespace XmlNavigation
{
  using System;
  using System.Xml;
  using System.Xml.XPath;
  using Microsoft.Web.Deployment.DeploymentNavigator;
  using fy;

  /// <summary>
  /// This class is an XPath interface around a sync item.
  /// 
  ///   NavigatorCursor - a pointer to a node in the view of the sync item
  /// 
  /// </summary>
  internal partial class DeploymentXPathNavigator : XPathNavigator, IDisposable
  {
    private SyncItem navigatorContent;

    internal DeploymentXPathNavigator(SyncItem content)
    {
      this.navigatorContent = content;
    }

    /// <summary>
    /// The sync item is shared with the source navigator; a source without a cursor yields a clone
    /// at the root.
    /// </summary>
    private DeploymentXPathNavigator(DeploymentXPathNavigator navigator)
    {
      this.navigatorContent = navigator.navigatorContent;
      if (navigator.navigatorCursor != null)
      {
        this.navigatorCursor = new NavigatorCursor(navigator.navigatorCursor);
      }
    }

    public override XPathNavigator Clone()
    {
      return new DeploymentXPathNavigator(this);
    }

    public override Object UnderlyingObject
    {
      get 
      { 
        if (this.navigatorCursor == null)
        {
          return null;
        }
        else
        {
          return this.navigatorCursor.UnderlyingObject;
        }
      }
    }

    /// <summary>
    /// With no cursor the navigator is at the root node, matching how MoveToFirstChild treats that
    /// state.
    /// </summary>
    public override XPathNodeType NodeType
    {
      get
      {
        if (this.navigatorCursor == null)
        {
          return XPathNodeType.Root;
        }
        else
        {
          return this.navigatorCursor.NodeType;
        }
      }
    }

    public override string LocalName
    {
      get
      {
        if (this.navigatorCursor == null)
        {
          return string.Empty;
        }
        else
        {
          return this.navigatorCursor.LocalName;
        }
      }
    }

    public override string NamespaceURI
    {
      get { return string.Empty; }
    }

    /// <summary>
    /// Nodes here carry no prefixes or namespaces, so the qualified name equals the local name.
    /// </summary>
    public override string Name
    {
      get { return this.LocalName; }
    }

    public override string Prefix
    {
      get { return string.Empty; }
    }

    public override string Value
    {
      get 
      {
        if (this.navigatorCursor == null)
        {
          return string.Empty;
        }
        else
        {
          return this.navigatorCursor.Value;
        }
      }
    }

    public override bool IsEmptyElement
    {
      get 
      {
        if (this.navigatorCursor == null)
        {
          return false;
        }
        else
        {
          return this.navigatorCursor.IsEmptyElement;
        }
      }
    }

    public override XmlNameTable NameTable
    {
      get { return null; }
    }

    public override bool HasAttributes
    {
      get
      {
        if (this.navigatorCursor == null)
        {
          return false;
        }
        else
        {
          return this.navigatorCursor.HasAttributes;
        }
      }
    }

    /// <summary>
    /// Any node that is not an empty element counts as having children, so HasChildren can be true
    /// where MoveToFirstChild then finds none and returns false.
    /// </summary>
    public override bool HasChildren
    {
      get { return !this.IsEmptyElement; }
    }

    public override string XmlLang
    {
      get { return string.Empty; }
    }

    public override string BaseURI
    {
      get { return string.Empty; }
    }

    public override bool MoveToFirstAttribute()
    {
      if (this.navigatorCursor == null)
      {
        return false;
      }
      else
      {
        return this.navigatorCursor.MoveToFirstAttribute();
      }
    }

    public override bool MoveToNextAttribute()
    {
      if (this.navigatorCursor == null)
      {
        return false;
      }
      else
      {
        return this.navigatorCursor.MoveToNextAttribute();
      }
    }

    /// <summary>
    /// The cursor's MoveToNext returns a new cursor or null. The field is replaced only on success,
    /// keeping the navigator where it was when there is no next sibling.
    /// </summary>
    public override bool MoveToNext()
    {
      if (this.navigatorCursor == null)
      {
        return false;
      }
      else
      {
        NavigatorCursor candidateCursor = this.navigatorCursor.MoveToNext();
        if (candidateCursor == null)
        {
          return false;
        }
        else
        {
          this.navigatorCursor = candidateCursor;
          return true;
        }
      }
    }
    
    public override bool MoveToPrevious()
    {
      if (this.navigatorCursor == null)
      {
        return false;
      }
      else
      {
        NavigatorCursor candidateCursor = this.navigatorCursor.MoveToPrevious();
        if (candidateCursor == null)
        {
          return false;
        }
        else
        {
          this.navigatorCursor = candidateCursor;
          return true;
        }
      }
    }

    public override bool MoveToFirst()
    {
      if (this.navigatorCursor == null)
      {
        return false;
      }
      else
      {
        NavigatorCursor candidateCursor = this.navigatorCursor.MoveToFirst();
        if (candidateCursor == null)
        {
          return false;
        }
        else
        {
          this.navigatorCursor = candidateCursor;
          return true;
        }
      }
    }

    public override bool MoveToFirstNamespace(XPathNamespaceScope namespaceScope)
    {
      // Our nodes have no namespaces
      return false;
    }

    public override bool MoveToNextNamespace(XPathNamespaceScope namespaceScope)
    {
      // Our nodes have no namespaces
      return false;
    }

    /// <summary>
    /// From the root state, the first child is a cursor over the sync item itself, created with a
    /// null parent. That cursor is also kept as the root cursor so Dispose can release it.
    /// </summary>
    public override bool MoveToFirstChild()
    {
      if (this.navigatorCursor == null)
      {
        this.rootNavigatorCursor = new NavigatorCursor(this.navigatorContent, null, -1);
        this.navigatorCursor = this.rootNavigatorCursor;
        return true;
      }
      else
      {
        // Checked first so an empty element never asks its cursor for children.
        if (!this.HasChildren)
        {
          return false;
        }

        NavigatorCursor candidateCursor = this.navigatorCursor.MoveToFirstChild();
        if (candidateCursor == null)
        {
          return false;
        }
        else
        {
          this.navigatorCursor = candidateCursor;
          return true;
        }
      }
    }

    /// <summary>
    /// Assigns whatever the cursor returns and reports true; a null result puts the navigator back
    /// in the root state.
    /// </summary>
    public override bool MoveToParent()
    {
      if (this.navigatorCursor == null)
      {
        return false;
      }
      else
      {
        this.navigatorCursor = this.navigatorCursor.MoveToParent();
        return true;
      }
    }

    public override bool MoveTo(XPathNavigator other)
    {
      // Not supported.
      return false;
    }

    /// <summary>
    /// Navigators whose cursors are the same object, or that are both at the root state, match. If
    /// only one is at the root they differ; otherwise the cursors compare the positions. Navigators
    /// of any other type never match.
    /// </summary>
    public override bool IsSamePosition(XPathNavigator other)
    {
      DeploymentXPathNavigator deployNavigator = other as DeploymentXPathNavigator;
      if (deployNavigator != null)
      {
        if (deployNavigator.navigatorCursor == this.navigatorCursor)
        {
          return true;
        }
        else if (deployNavigator.navigatorCursor == null || this.navigatorCursor == null)
        {
          return false;
        }
        else
        {
          return deployNavigator.navigatorCursor.IsSamePosition(this.navigatorCursor);
        }
      }
      
      return false;
    }

    public override bool MoveToId(string id)
    {
      // Not supported.
      return false;
    }

    #region IDisposable Members

    /// <summary>
    /// Both fields are nulled after disposal, which returns the navigator to the root state, where
    /// only MoveToFirstChild can move it.
    /// </summary>
    public void Dispose()
    {
      if (this.rootNavigatorCursor != null)
      {
        this.rootNavigatorCursor.Dispose();
        this.rootNavigatorCursor = null;
      }
      if (this.navigatorCursor != null)
      {
        this.navigatorCursor.Dispose();
        this.navigatorCursor = null;
      }
      GC.SuppressFinalize(this);
    }
    #endregion
  }
}
