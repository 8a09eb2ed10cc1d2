/*
 * COM interface with a count and an Item indexer that returns ConfigurationElement2 objects for an
 * index passed as an object. Member order fixes the vtable slots the calls use.
 */
namespace Interop.Metabase {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("08A90F5F-0702-48D6-B45F-02A9885A9768")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IMetabaseItem {
        uint Count {
            get;
        }
        [System.Runtime.CompilerServices.IndexerName("Item")]
        Interop.MetadataAccess.ConfigurationElement2 this[object index] {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

    }
}
