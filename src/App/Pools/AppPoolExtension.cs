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

        /// <summary>
        /// An application's pool goes with it: a web server application (createApp, over
        /// applicationHost.config) read as the source of a sync has the pool that runs it
        /// (appPoolConfig) as a child.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<acp.ProviderBase> GetChildProviders(fy.SyncItem item, up.ProviderOptions options)
        {
            ml.ConfigAttribute pool;
            if (item.Provider is Deployment.Applications.ApplicationProvider && !item.Context.HasPackage && item.Attributes.TryGetValue("applicationPool", out pool))
            {
                Deployment.Settings.ProviderSettings settings = new Deployment.Settings.ProviderSettings("appPoolConfig");
                settings.Path = pool.GetValue<string>();
                Providers4.ProviderInfo info = new Providers4.ProviderInfo(settings);
                yield return info.Application.CreateProvider(info, item.Context);
            }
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
