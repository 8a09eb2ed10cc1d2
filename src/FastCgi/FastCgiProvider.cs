/*
 * Registers a provider kind that builds an FcgiProviderImpl from the given provider info and
 * deployment context. It describes itself with a fixed name, display text and description from
 * resources, a two-line sample command line built from Name, and the FcgiExtensions permission
 * flag.
 */
namespace FastCgi
{
	using System.Text;

	[mr.ProviderAttribute]
	internal class FastCgiProvider : yb.ProviderBase
	{
		public const string DefaultName = "fcgiExtConfig";

		public override string Name { get { return "fcgiExtConfig"; } }

		protected override acp.ProviderBase Create(Providers4.ProviderInfo destBaseOptions, Deployment.Session.DeploymentContext syncOptions)
		{
			// The created implementation takes its name from the provider info passed in, not from
			// the Name property.
			return new acz.FcgiProviderImpl(destBaseOptions, syncOptions, destBaseOptions.Name);
		}

#region DeploymentObject defined properties and methods

		public override string DisplayName { get { return Deployment.Resources.StringResources.FcgiExtProviderDescription; } }

		public override string SiteName { get { return "INI or APPHOST"; } }

		public override string CommandLine
		{
			get
			{
				//dorvodex.exe -verb:dump -source:fcgiExtConfig="ini"
				//dorvodex.exe -verb:dump -source:fcgiExtConfig="apphost"
				StringBuilder sb = new StringBuilder();
				sb.Append("dorvodex.exe -verb:dump -source:");
				sb.Append(Name);
				sb.Append("=\"ini\"");
				sb.AppendLine();
				// Twelve spaces start the second sample, which follows the line break added by
				// AppendLine.
				sb.Append(' ', 12);
				sb.Append("dorvodex.exe -verb:dump -source:");
				sb.Append(Name);
				sb.Append("=\"apphost\"");
				return sb.ToString();
			}
		}

		public override string Description { get { return Deployment.Resources.StringResources.ProviderFriendlyNameFcgiExt; } }

		public override Permissions.PermissionFlags ProviderKind { get { return Permissions.PermissionFlags.FcgiExtensions; } }

#endregion

	}
}
