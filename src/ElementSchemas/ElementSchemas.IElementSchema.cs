/*
 * COM interface over an element's schema. It gives the element's name, whether the element is a
 * collection or nullable, the schemas of its child and container elements, and metadata looked up
 * by a type string. Because the interface derives from IUnknown, each call binds by vtable slot in
 * declaration order, so reordering the members breaks every call.
 */
namespace ElementSchemas {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("DE095DB1-5368-4D11-81F6-EFEF619B7BCF")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IElementSchema {
        string Name {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// Takes an element name, passed as a BSTR, and returns the IElementMetadata for the
        /// element added under that name.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Schemas.IElementMetadata GetAddElementSchema([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string elementName);
        Schemas.IElementMetadata ChildSchema {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        Schemas.IElementMetadata ContainerSchema {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        bool IsCollection {
            get;
        }
        /// <summary>
        /// The result is marshalled as a VARIANT, so the runtime type of the returned object
        /// depends on the native value.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetMetadata([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string metadataType);
        bool IsNullable {
            get;
        }

    }
}
