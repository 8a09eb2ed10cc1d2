/*
 * Collection of ConfigItem entries that can be enumerated with or without generics and also
 * returns the virtual directories of applications.
 */
namespace Virtuals {
    internal interface IVirtualDirectoryProvider : yy.IConfigItemCollection<Model.NamedSetting.ConfigItem>, System.Collections.Generic.IEnumerable<Model.NamedSetting.ConfigItem>, System.Collections.IEnumerable {
        System.Collections.Generic.IEnumerable<Model.PathInfo.IVirtualDirectory> GetApplicationsVirtualDirectories();
    }
}
