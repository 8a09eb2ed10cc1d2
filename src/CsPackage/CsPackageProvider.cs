/*
 * Provider factory named "csPack" that creates a CsPackObject from the options and context as
 * given, with no path parsing of its own. It reports package permissions and a sample .cspkg path.
 */
using Permissions;
using Providers4;
using Deployment.Session;
using Deployment.Resources;
using wv;

namespace CsPackage
{
    internal class CsPackageProvider : yb.ProviderBase
    {
        public const string ProviderName = "csPack";

        protected override acp.ProviderBase Create(ProviderInfo options, DeploymentContext syncContext)
        {
            return new CsPackObject(options, syncContext);
        }

        public override string Name
        {
            get { return ProviderName; }
        }

        public override string Description
        {
            // Returns the same literal as ProviderName rather than a resource string.
            get { return "csPack"; }
        }

        public override string DisplayName
        {
            get
            {
                return StringResources.CSPackProviderPathDescription;
            }
        }

        public override string SiteName
        {
            // A fixed sample of a package file path for this provider.
            get { return "c:\\temp\\mycspack.cspkg"; }
        }

        public override PermissionFlags ProviderKind
        {
            get
            {
                return PermissionFlags.Package;
            }
        }
    }
}
