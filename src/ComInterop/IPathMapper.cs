/*
 * COM interface, IUnknown-based, with one method that maps a path under a flags string, returning
 * a BSTR.
 */
using System.Runtime.InteropServices;

namespace ComInterop
{
    [ComImport]
    [Guid("e7927575-5cc3-403b-822e-328a6b904bee")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IPathMapper
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        string MapPath([MarshalAs(UnmanagedType.BStr)] string path, [MarshalAs(UnmanagedType.BStr)] string flags);
    }
}
