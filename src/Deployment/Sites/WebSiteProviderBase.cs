using Permissions;

namespace Deployment.Sites
{
	/// <summary>
    /// This is an abstract base class for providers that sync site-level features.
    /// These providers target Default Web Site as the default target for site-level settings.
    /// </summary>
    internal abstract class WebSiteProviderBase : yb.ProviderBase
    {
        /// <summary>
        /// Site-level providers built on this class fall back to this site name when no target is
        /// given.
        /// </summary>
        public override string SiteName { get { return "Default Web Site"; } }
        /// <summary>
        /// Permission checks accept the site itself or anything beneath it.
        /// </summary>
        public override PermissionFlags ProviderKind { get { return PermissionFlags.WebSiteOrChild; } }
    }
}
