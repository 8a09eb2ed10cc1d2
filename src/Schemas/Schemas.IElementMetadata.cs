/*
 * COM interface over element metadata. It gives an identifier, abstract and optional flags,
 * minimum and maximum values, an attribute collection, and metadata fetched by a type string.
 * Minimum, Maximum and GetMetadata return objects marshalled as VARIANTs, so their runtime types
 * vary. Member order fixes the vtable slots the calls use.
 */
namespace Schemas {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("EF13D885-642C-4709-99EC-B89561C6BC69")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IElementMetadata {
        string Identifier {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        bool IsAbstract {
            get;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetMetadata([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string metadataType);
        object Minimum {
            get;
        }
        object Maximum {
            get;
        }
        Interop.Properties.IPropertyCollection Attributes {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        bool IsOptional {
            get;
        }

    }
}
