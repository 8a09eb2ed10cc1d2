namespace NativeMethods {
    /// <summary>
    /// These are fusion.dll exports that return an HRESULT as int rather than throwing. A nonzero
    /// result means the out parameter must not be used.
    /// </summary>
    internal static class FusionNativeMethods {
        [System.Runtime.InteropServices.DllImport("fusion.dll", EntryPoint = "CreateAssemblyCache")]
        public static extern int CreateAssemblyCache(out yw.IAssemblyCache assemblyCache, int reserved);
        [System.Runtime.InteropServices.DllImport("fusion.dll", EntryPoint = "CreateAssemblyEnum")]
        public static extern int CreateAssemblyEnum(out Fusion.IAssemblyEnum assemblyEnum, System.IntPtr appContext, wb.IAssemblyName assemblyName, rx.IFusionContext context, System.IntPtr reserved);
        /// <summary>
        /// The name string is passed as a wide (UTF-16) string.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("fusion.dll", EntryPoint = "CreateAssemblyNameObject")]
        public static extern int CreateAssemblyNameObject(out wb.IAssemblyName assemblyName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, wi.AssemblyNameFlags flags, System.IntPtr reserved);
    }
}
