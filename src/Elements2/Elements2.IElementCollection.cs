/*
 * COM collection of ConfigurationElement2 items. It offers a count, lookup by index, adding,
 * deleting, clearing, creating a new element and reading the collection's schema. CreateNewElement
 * returns an element that AddElement can then insert. DeleteElement and the indexer take an index
 * as an object marshalled as a VARIANT, so the caller chooses the index's type. Members bind by
 * vtable position, so their order must stay as declared.
 */
namespace Elements2 {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("C8550BFF-5281-4B1E-AC34-99B6FA38464D")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IElementCollection {
        uint Count {
            get;
        }
        [System.Runtime.CompilerServices.IndexerName("Item")]
        Interop.MetadataAccess.ConfigurationElement2 this[object index] {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Position carries Optional, so a C# caller may leave it out, and 0, the default of int,
        /// is passed.
        /// </summary>
        void AddElement([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] Interop.MetadataAccess.ConfigurationElement2 element, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.Optional] int position);
        void DeleteElement([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object index);
        void Clear();
        /// <summary>
        /// Leaving out the Optional elementName passes null, the default of string.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Interop.MetadataAccess.ConfigurationElement2 CreateNewElement([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.Optional] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string elementName);
        ElementSchemas.IElementSchema Schema {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

    }
}
