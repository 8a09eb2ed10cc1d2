namespace App.Pools
{
    /// <summary>
    /// Carries the deployment marker. The false argument goes to the base constructor unchanged.
    /// </summary>
    [App.Markers.DeploymentMarker]
    class AppPoolExtension : SyncProviders.SyncProviderBase
    {
        public AppPoolExtension()
            : base(false)
        {
        }

        #region IProviderExtension Members

        public override string ProviderName
        {
            // Literal provider name. Lookups by name depend on this exact text.
            get { return "AppPoolExtension"; }
        }

        public override string DisplayName
        {
            get { return Deployment.Resources.StringResources.FriendlyNameAppPoolExtension; }
        }

        public override string Description2
        {
            get { return Deployment.Resources.StringResources.DescriptionAppPoolExtension; }
        }
        #endregion
    }

}
