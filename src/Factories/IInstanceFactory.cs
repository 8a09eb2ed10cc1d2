/*
 * COM interface, IUnknown-based, giving a BSTR name, a parent marshaled as an interface, and
 * CreateInstance returning dm.IComInstance.
 */
using System.Runtime.InteropServices;

namespace Factories
{
    [ComImport]
    [Guid("7883CA1C-1112-4447-84C3-52FBEB38069D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IInstanceFactory
    {
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        object Parent
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [return: MarshalAs(UnmanagedType.Interface)]
        dm.IComInstance CreateInstance();
    }
}
