/*
 * COM interface for site lookups. It converts between a site's name and its numeric id, fetches a
 * site's configuration element by id, and maps a virtual path to a physical one. Because
 * PreserveSig is not set, failing HRESULTs surface as exceptions. Members bind by vtable slot in
 * declaration order.
 */
namespace Sites {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("31A83EA0-C0E4-4A2C-8A01-353CC2A4C60A")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ISiteManager {
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetSiteNameFromSiteId([System.Runtime.InteropServices.In] uint siteId);
        uint GetSiteIdFromSiteName([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string siteName);
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Interop.MetadataAccess.ConfigurationElement2 GetSiteElementFromSiteId([System.Runtime.InteropServices.In] uint siteId);
        /// <summary>
        /// MapPath returns three results through out parameters: the physical path as a BSTR, plus
        /// site and virtual-directory ConfigurationElement2 objects.
        /// </summary>
        void MapPath([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string siteName, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string virtualPath, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string physicalPath, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out Interop.MetadataAccess.ConfigurationElement2 siteElement, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out Interop.MetadataAccess.ConfigurationElement2 virtualDirectoryElement);
    }
}
