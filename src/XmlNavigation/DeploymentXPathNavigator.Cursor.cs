namespace XmlNavigation
{
  using Microsoft.Web.Deployment.DeploymentNavigator;

  internal partial class DeploymentXPathNavigator
  {
    /// <summary>
    /// Where the navigator is; null on the virtual root above the sync item.
    /// </summary>
    private NavigatorCursor navigatorCursor;

    /// <summary>
    /// The cursor of the sync item itself, made on the first move down from the virtual root.
    /// </summary>
    private NavigatorCursor rootNavigatorCursor;
  }
}
