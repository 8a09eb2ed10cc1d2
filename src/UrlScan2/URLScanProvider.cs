/*
 * Registers a provider factory for the urlScanConfig provider. Create builds the
 * fd.UrlScanConfigApp object that does the work. The other members supply its name, help texts and
 * permission kind. The name is reused inside the example command lines, which show one dump for
 * each of its two sources, "ini" and "apphost".
 */
using System.Text;
using Deployment.Resources;
using Deployment.Session;
using Permissions;
using Providers4;

namespace UrlScan2
{
    [mr.Provider]
    internal class UrlScanProvider : yb.ProviderBase
    {
        public const string UrlScanSectionName = "urlScanConfig";

        public override string Name
        {
            get { return UrlScanSectionName; }
        }

        protected override acp.ProviderBase Create(ProviderInfo providerInfo, DeploymentContext context)
        {
            // The instance name from providerInfo is handed to the created object as its third
            // argument.
            return new fd.UrlScanConfigApp(providerInfo, context, providerInfo.Name);
        }

        public override string DisplayName
        {
            get { return StringResources.UrlScanProviderDescription; }
        }

        public override string SiteName
        {
            get
            {
                return "INI or APPHOST";
            }
        }

        public override string CommandLine
        {
            get
            {
                StringBuilder _singleProviderModePath = new StringBuilder();
                // Each line has the dump verb followed by a source of the form urlScanConfig="ini"
                // or urlScanConfig="apphost". Changing Name changes both lines.
                _singleProviderModePath.Append("dorvodex.exe -verb:dump -source:");
                _singleProviderModePath.Append(Name);
                _singleProviderModePath.Append("=\"ini\"");
                _singleProviderModePath.AppendLine();
                _singleProviderModePath.Append(' ', 12); // pad to align with text after verb declaration above
                _singleProviderModePath.Append("dorvodex.exe -verb:dump -source:");
                _singleProviderModePath.Append(Name);
                _singleProviderModePath.Append("=\"apphost\"");
                return _singleProviderModePath.ToString();
            }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameUrlScan; }
        }

        public override PermissionFlags ProviderKind
        {
            // Marks the provider with the Support permission kind.
            get { return PermissionFlags.Support; }
        }
    }
}
