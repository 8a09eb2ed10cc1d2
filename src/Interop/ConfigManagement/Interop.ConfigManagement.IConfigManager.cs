/*
 * COM interface over a set of configuration sections: a name, a count, lookup by index, and adding
 * or deleting a section. AddConfigSection takes a section name and returns the new section as a
 * ConfigurationElement2. DeleteConfigSection and the indexer take an object marshalled as a
 * VARIANT, so the caller picks the index's type. Members bind by vtable slot in declaration order.
 */
namespace Interop.ConfigManagement {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("370AF178-7758-4DAD-8146-7391F6E18585")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IConfigManager {
        string Name {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        uint Count {
            get;
        }
        [System.Runtime.CompilerServices.IndexerName("Item")]
        Interop.MetadataAccess.ConfigurationElement2 this[object index] {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Interop.MetadataAccess.ConfigurationElement2 AddConfigSection([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sectionName);
        void DeleteConfigSection([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object index);
    }
}
