/*
 * Declares the comObject64 provider. Create returns the real COM provider only on a 64-bit
 * runtime. Elsewhere it returns a NamedProvider that carries only the name "comObject64".
 */
using Microsoft.Web.Deployment;

namespace Deployment.Providers2
{
	[mr.ProviderAttribute]
	internal class ComObject64Provider : yb.ProviderBase
	{
		public const string ProviderName = "comObject64";
		public override string Name
		{
			get
			{
				return "comObject64";
			}
		}
		/// <summary>
		/// The returned ComProviders.ComObject64Provider is a different class from this one,
		/// despite the shared name.
		/// </summary>
		protected override acp.ProviderBase Create(Providers4.ProviderInfo providerContext, Deployment.Session.DeploymentContext ownerObject)
		{
			if (abs.RuntimeEnvironment.Is64Bit)
			{
				return new ComProviders.ComObject64Provider(providerContext, ownerObject);
			}
			return new ObjectProviders.NamedProvider(ownerObject, "comObject64");
		}
		public override string DisplayName
		{
			get
			{
				return Deployment.Resources.StringResources.ComObject64ProviderDescription;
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
				return Deployment.Resources.StringResources.ProviderFriendlyNameComObj64;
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
