/*
 * COM interface with a count and an Item indexer that returns IConfigItem objects. The DispId
 * values matter only to late-bound IDispatch callers, because this IUnknown-based interface is
 * called through its vtable. DispId 0 marks the indexer as the default member.
 */
namespace Interop.Properties {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("8BED2C68-A5FB-4B28-8581-A0DC5267419F")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPropertyCollection {
        [System.Runtime.InteropServices.DispIdAttribute(1610678272)]
        uint Count {
            get;
        }
        [System.Runtime.CompilerServices.IndexerName("Item")]
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Metadata.IConfigItem this[object index] {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

    }
}
