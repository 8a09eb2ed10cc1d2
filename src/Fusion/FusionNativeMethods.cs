/*
 * Declares three fusion.dll entry points that create an assembly cache, an assembly enumerator and
 * an assembly name object. Each returns an HRESULT as an int and hands back its object through an
 * out parameter. They are private, so only this class can call them. The name string is marshalled
 * as a null-terminated UTF-16 LPWStr.
 */
namespace Fusion {
    internal static partial class FusionNativeMethods {
        [System.Runtime.InteropServices.DllImport("fusion.dll", EntryPoint = "CreateAssemblyCache")]
        private static extern int NativeCreateAssemblyCache(out Interop.AssemblyInstaller.IAssemblyCache assemblyCache, int reserved);
        [System.Runtime.InteropServices.DllImport("fusion.dll", EntryPoint = "CreateAssemblyEnum")]
        private static extern int NativeCreateAssemblyEnum(out Fusion.IAssemblyEnum assemblyEnum, System.IntPtr appContext, Interop.AssemblyCache.IAssemblyName assemblyName, Model.BitFlags.IFusionContext context, System.IntPtr reserved);
        [System.Runtime.InteropServices.DllImport("fusion.dll", EntryPoint = "CreateAssemblyNameObject")]
        private static extern int NativeCreateAssemblyNameObject(out Interop.AssemblyCache.IAssemblyName assemblyName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, Model.FrameModes.AssemblyNameFlags flags, System.IntPtr reserved);
    }
}
