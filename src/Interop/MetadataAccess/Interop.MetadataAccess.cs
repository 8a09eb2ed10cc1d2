/*
 * Imports a COM interface for a configuration element. It exposes the element's name, owner and
 * parent collections, property bag, child items and attribute metadata, and finds child elements
 * and properties by name. Property getters and methods take vtable slots in declaration order, so
 * moving a member such as GetMetadata or Clear misroutes every call after it.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.MetadataAccess
{
    [ComImport]
    [Guid("64FF8CCC-B287-4DAE-B08A-A72CBF45F453")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface ConfigurationElement2
    {
        string NodeName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        Elements2.IElementCollection OwnerNode { [return: MarshalAs(UnmanagedType.Interface)] get; }
        Interop.PropertyBag.IPropertyBag Properties { [return: MarshalAs(UnmanagedType.Interface)] get; }
        Interop.Metabase.IMetabaseItem Elements { [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Metadata crosses as a VARIANT (UnmanagedType.Struct), so the object returned or passed
        /// can hold whatever type the native side stores.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetMetadata([In][MarshalAs(UnmanagedType.BStr)] string metadataType);
        void SetMetadata([In][MarshalAs(UnmanagedType.BStr)] string metadataType,[In][MarshalAs(UnmanagedType.Struct)] object value);
        Schemas.IElementMetadata Attributes { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [return: MarshalAs(UnmanagedType.Interface)]
        ConfigurationElement2 GetElementByName([In][MarshalAs(UnmanagedType.BStr)] string elementName);
        [return: MarshalAs(UnmanagedType.Interface)]
        ComMetadata.IComMetadata GetPropertyByName([In][MarshalAs(UnmanagedType.BStr)] string propertyName);
        void Clear();
        Elements.IElementCollection ParentNode { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
