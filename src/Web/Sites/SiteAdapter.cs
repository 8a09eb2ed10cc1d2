/*
 * Adapts a hosting Site to IDescriptor: Label reads and writes the site name, and every read of
 * Target wraps the site's Applications in a new wrapper.
 */
using Microsoft.Web.Deployment;
using Microsoft.Web.Hosting;

namespace Web.Sites
{
	internal class SiteAdapter : Descriptors.IDescriptor
	{
		private Site site;
		public SiteAdapter(Site site)
		{
			this.site = site;
		}
		public Virtuals.IVirtualDirectoryProvider Target
		{
			get
			{
				return new App.Hosting.ApplicationCollectionWrapper(this.site.Applications);
			}
		}
		public string Label
		{
			get
			{
				return this.site.SiteName;
			}
			set
			{
				this.site.SiteName = value;
			}
		}
	}
}
