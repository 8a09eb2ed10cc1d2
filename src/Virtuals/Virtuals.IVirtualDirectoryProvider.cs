namespace Virtuals {
    /// <summary>
    /// This combines the config item collection with enumeration and adds a lookup of the
    /// applications' virtual directories.
    /// </summary>
    internal interface IVirtualDirectoryProvider : yy.IConfigItemCollection<yp.ConfigItem>, System.Collections.Generic.IEnumerable<yp.ConfigItem>, System.Collections.IEnumerable {
        System.Collections.Generic.IEnumerable<ue.IVirtualDirectory> GetApplicationsVirtualDirectories();
    }
}
