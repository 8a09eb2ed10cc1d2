/*
 * COM interface describing one configuration item. It exposes the item's alias, key, display name,
 * description and path, and its value. It also exposes state flags: inherited, locked, read-only,
 * default, hidden, sealed and collection. It gives the item's children and metadata fetched by a
 * type string. Because the interface derives from IUnknown, each member is reached by vtable
 * position, so the declared order must match the native interface exactly.
 */
namespace Metadata {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("450386DB-7409-4667-935E-384DBBEE2A9E")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IConfigItem {
        string Alias {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        string Description {
            get;
        }
        /// <summary>
        /// Value and GetMetadata return VARIANTs, so the runtime type of the object depends on what
        /// the native side stores.
        /// </summary>
        object Value {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
        }
        bool IsInherited {
            get;
        }
        bool IsLocked {
            get;
        }
        bool IsReadOnly {
            get;
        }
        bool IsDefault {
            get;
        }
        string DisplayName {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        string Key {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetMetadata([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string metadataType);
        bool IsHidden {
            get;
        }
        /// <summary>
        /// Children returns an ICollectionItems, whose indexer yields IConfigSection objects rather
        /// than IConfigItem objects.
        /// </summary>
        Collections.ICollectionItems Children {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        bool IsCollection {
            get;
        }
        bool IsSealed {
            get;
        }
        string Path {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

    }
}
