namespace aac
{
    /// <summary>
    /// The web server's configuration admin manager: a section of the configuration at a
    /// configuration path (MACHINE/WEBROOT/APPHOST[/site[/app]]).
    /// </summary>
    internal interface IAdminManager
    {
        Interop.MetadataAccess.ConfigurationElement2 GetAdminSection(string sectionName, string configPath);
    }
}
