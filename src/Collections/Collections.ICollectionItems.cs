/*
 * COM interface with a count and an Item indexer that returns an IConfigSection for an index
 * passed as an object. IndexerName gives the indexer the metadata name Item.
 */
namespace Collections {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("5B5A68E6-8B9F-45E1-8199-A95FFCCDFFFF")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICollectionItems {
        uint Count {
            get;
        }
        [System.Runtime.CompilerServices.IndexerName("Item")]
        Interop.ComProperties.IConfigSection this[object index] {
            get;
        }

    }
}
