namespace CertProviders
{
    using Deployment.Resources;
    using Deployment.Session;

    /// <summary>
    /// Cert provider
    /// </summary>
    [mr.ProviderAttribute]
    internal class CertificateProvider : yb.ProviderBase
    {
        /// <summary>
        /// ProviderKey and ProviderName share the value "cert".
        /// </summary>
        public override string Name { get { return "cert"; } }
        public const string ProviderName = "cert";


        protected override acp.ProviderBase Create(Providers4.ProviderInfo attributes, DeploymentContext context)
        {
            return new zb.CertificateStoreProvider(attributes, context);
        }

        public override string DisplayName
        {
            get { return StringResources.CertProviderDescription; }
        }

        public override string SiteName
        {
            // The default path points at the MY store; the rest of the path is used as written.
            get { return @"MY\5F9D38B39E526C0D3375BE3492A27CF800697EAF"; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameCert; }
        }

        public override Permissions.PermissionFlags ProviderKind
        {
            // Using this provider requires the Administrator permission category.
            get { return Permissions.PermissionFlags.Administrator; }
        }
    }
}
