/*
 * Imports another IUnknown-based COM interface. Its five methods take vtable slots in declaration
 * order, and PreserveSig makes each one return its HRESULT as an int.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Interop.AssemblyInstaller
{
    [
        ComImport,
        Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
    ]
    interface IAssemblyCache
    {  
        [
            PreserveSig
        ]
        int UninstallAssembly([In] int flags, [In, MarshalAs(UnmanagedType.LPWStr)] string assemblyName, [In] IntPtr reference, [Out] out int disposition);

        /// <summary>
        /// assemblyInfo is passed by ref, so the native side can read fields the caller set and
        /// write results back into the same Native.NativeRecord.
        /// </summary>
        [
            PreserveSig
        ]
        int QueryAssemblyInfo([In] int flags, [In, MarshalAs(UnmanagedType.LPWStr)] string assemblyName, ref Native.NativeRecord assemblyInfo);

        /// <summary>
        /// C# tells the two Reserved overloads apart by their parameters, but COM sees only their
        /// positions, so both must stay where they are.
        /// </summary>
        [
            PreserveSig
        ]
        int Reserved([In] int flags, [In] IntPtr reserved, [Out] out object item, [In, MarshalAs(UnmanagedType.LPWStr)] string assemblyName);
        
        [
            PreserveSig
        ]
        int Reserved([Out] out object enumerator);
		
		[
            PreserveSig
        ]
        int InstallAssembly([In] int flags, [In, MarshalAs(UnmanagedType.LPWStr)] string manifestFilePath, [In] IntPtr reference);
    }
}
