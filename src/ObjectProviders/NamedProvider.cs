/*
 * A provider that carries only the name given at construction (the status argument). It has no key
 * attribute, and asking for its attributes always throws a not-supported deployment error that
 * names it.
 */
namespace ObjectProviders
{
	class NamedProvider : acp.ProviderBase
	{
		private string name;
		public NamedProvider(Deployment.Session.DeploymentContext doo, string status)
			: base(doo)
		{
			name = status;
			
		}
		public override string ProviderName
		{
			get
			{
				return name;
			}
		}
		public override nb.AttributeData CreateKeyAttributeData()
		{
			return null;
		}
		public override void GetAttributes(aab.AttributeWriter writer)
		{
			throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.ProviderNotSupported, ProviderName);
		}
	}
}
