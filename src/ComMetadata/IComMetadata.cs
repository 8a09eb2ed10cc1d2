/*
 * COM view of a metadata item: read-only Name, Kind, Source and Container, a read-write Value,
 * Clear, and values read or written by name through GetMetadata and SetMetadata.
 */
using System.Runtime.InteropServices;
using Metadata;

namespace ComMetadata
{
    [ComImport]
    [Guid("ED35F7A1-5024-4E7B-A44D-07DDAF4B524D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IComMetadata
    {
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// UnmanagedType.Struct marshals the object as a VARIANT both ways, so only
        /// VARIANT-compatible values can pass.
        /// </summary>
        object Value
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
        void Clear();
        string Kind
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        sf.IMetadataSource Source
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetMetadata([In][MarshalAs(UnmanagedType.BStr)] string name);
        void SetMetadata([In][MarshalAs(UnmanagedType.BStr)] string name, [In][MarshalAs(UnmanagedType.Struct)] object value);
        IConfigItem Container
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
