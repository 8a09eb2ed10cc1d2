namespace cu
{
    /// <summary>
    /// A true/false setting of the metabase key providers (MetadataGetInherited, UseRealAbo).
    /// </summary>
    internal class DeploymentSyncAttribute : oo.ProviderSettingBase
    {
        internal DeploymentSyncAttribute(string name)
            : base(name, "metaKey")
        {
        }
    }
}
