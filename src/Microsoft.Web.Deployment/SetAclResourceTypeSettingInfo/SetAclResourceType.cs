namespace Microsoft.Web.Deployment.SetAclResourceTypeSettingInfo
{
    /// <summary>
    /// The values of setAcl's setAclResourceType setting: None (the default) makes the path a
    /// folder; AppPool, as App.SetAcl.SetAclProvider reads it, makes it a file.
    /// </summary>
    internal enum SetAclResourceType
    {
        None = 0,
        AppPool = 1,
    }
}
