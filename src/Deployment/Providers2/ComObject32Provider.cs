/*
 * Registers the comObject32 provider. Create returns an App.ComObjects.ComObject32Provider for the
 * given info and context, and Name reuses that class's Comobject32Name. The other members return
 * fixed metadata and a permission kind that hides IIS options.
 */
namespace Deployment.Providers2
{
	/// <summary>
	/// The comObject32 factory: 32-bit class registrations, which every process can reach.
	/// </summary>
	[mr.ProviderAttribute]
	internal class ComObject32Provider : yb.ProviderBase
	{
		public override string Name
		{
			get
			{
				return App.ComObjects.ComObject32Provider.Comobject32Name;
			}
		}
		protected override acp.ProviderBase Create(Providers4.ProviderInfo providerContext, Deployment.Session.DeploymentContext ownerObject)
		{
			return new App.ComObjects.ComObject32Provider(providerContext, ownerObject);
		}
		public override string DisplayName
		{
			get
			{
				return Deployment.Resources.StringResources.ComObject32ProviderDescription;
			}
		}
		public override string SiteName
		{
			get
			{
				return "Example.ProgId";
			}
		}
		public override string Description
		{
			get
			{
				return Deployment.Resources.StringResources.ProviderFriendlyNameComObj32;
			}
		}
		public override Permissions.PermissionFlags ProviderKind
		{
			get
			{
				return Permissions.PermissionFlags.ProviderOptionsHideIisOptions;
			}
		}
	}
}
