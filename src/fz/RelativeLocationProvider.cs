using Deployment.Session;
using Interop.ConfigManagement;

namespace fz
{
    /// <summary>
    /// A location below a site or application, keyed by its path relative to it ("" for the
    /// site or application itself).
    /// </summary>
    internal class RelativeLocationProvider : LocationProvider
    {
        private readonly string _path;

        public RelativeLocationProvider(DeploymentContext context, ConfigurationHost host, ConfigurationDocument document, IConfigManager location, string path)
            : base(context, host, document, location)
        {
            _path = path;
        }

        public override string ProviderName
        {
            get { return "relativeLocation"; }
        }

        protected override string KeyPath
        {
            get { return _path; }
        }
    }
}
