/*
 * COM enumerator that yields IAssemblyName objects and can Reset or Clone itself. PreserveSig
 * keeps each method's raw HRESULT as its int result instead of throwing an exception, so callers
 * must test that value; zero means success.
 */
namespace Fusion {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("21b8916c-f28e-11d2-a473-00c04f8ef448")]
    internal interface IAssemblyEnum {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetNextAssembly(System.IntPtr appContext, out Interop.AssemblyCache.IAssemblyName assemblyName, int flags);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Reset();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Clone(out IAssemblyEnum assemblyEnum);
    }
}
