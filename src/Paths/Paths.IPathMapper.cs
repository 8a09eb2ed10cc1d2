/*
 * COM interface that maps a site name and a virtual path to a physical path. Without PreserveSig,
 * a failing HRESULT becomes an exception, and the IntPtr result comes from the native method's
 * trailing out value.
 */
namespace Paths {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("0f80e901-8f4c-449a-bf90-13d5d082f187")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPathMapper {
        System.IntPtr MapPath([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string siteName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string virtualPath, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string physicalPath);
    }
}
