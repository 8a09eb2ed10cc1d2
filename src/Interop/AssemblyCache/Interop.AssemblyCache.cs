/*
 * Imports a COM interface by its GUID and reaches it through IUnknown. Calls bind by vtable slot
 * in declaration order, not by name, so adding, removing or reordering a member shifts every later
 * slot. Each method carries PreserveSig, so it returns the native HRESULT as an int instead of
 * throwing, and callers must check that value themselves.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

namespace Interop.AssemblyCache
{
    [
        ComImport,
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
        Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E"),
    ]
    interface IAssemblyName
    {
        [
            PreserveSig
        ]
        int SetProperty([In] int propertyId, [In] IntPtr propertyValue, [In] int propertySize);

        [
            PreserveSig
        ]
        int GetProperty([In] int propertyId, [In] IntPtr propertyValue, [In, Out] ref int propertySize);

        [
            PreserveSig
        ]
        int Finalize();

        /// <summary>
        /// displayNameSize is [In, Out], so the native side can write a size back, and the
        /// StringBuilder's capacity should be at least the size passed in.
        /// </summary>
        [
            PreserveSig
        ]
        int GetDisplayName(StringBuilder displayName, [In, Out] ref int displayNameSize, [In] int flags);
    
        /// <summary>
        /// This member keeps its slot so that GetName and the methods after it stay at their
        /// positions.
        /// </summary>
        [
            PreserveSig
        ]
        int Reserved([In] ref Guid refIid, object unknown1, object unknown2, string reservedText, [In] long reservedValue, [In] IntPtr reservedPointer, [In] int reservedSize, [Out] out IntPtr result);
    
        [
            PreserveSig
        ]
        int GetName([In, Out] ref int bufferSize, StringBuilder buffer);

        [
            PreserveSig
        ]
        int GetVersion([Out] out int versionHigh, [Out] out int versionLow);

        [
            PreserveSig
        ]
        int IsEqual([In] IAssemblyName other, [In] int flags);

        [
            PreserveSig
        ]
        int Clone([Out] out IAssemblyName clone);
    }
}
