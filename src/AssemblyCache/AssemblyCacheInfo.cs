namespace AssemblyCache
{
    using System;
    using System.Runtime.InteropServices;
    using Native;

    /// <summary>
    /// Holds an assembly cache COM object until Dispose releases it.
    /// </summary>
    internal class AssemblyCacheInfo : IDisposable
    {
        string filePath;
        Interop.AssemblyInstaller.IAssemblyCache ac;

        internal AssemblyCacheInfo(string requestContentDir, string nameToSearch)
        {
            NativeRecord assemblyInfo = default(NativeRecord);
            // The display buffer is prefilled with 1024 NUL characters, and Index carries that
            // capacity.
            assemblyInfo.Index = 1024;
            assemblyInfo.DisplayText = new string('\0', assemblyInfo.Index);

            int hr;

            hr = Fusion.FusionNativeMethods.CreateAssemblyCache(out ac, 0);

            if (hr == 0)
                hr = ac.QueryAssemblyInfo(0, nameToSearch, ref assemblyInfo);

            if (hr != 0)
                Marshal.ThrowExceptionForHR(hr);

            // The buffer text is used as it stands, NUL padding included.
            filePath = assemblyInfo.DisplayText;
        }

        internal string FullName
        {
            get { return filePath; }
        }

        public void Dispose()
        {
            // The field is cleared before the release, so a second Dispose does nothing.
            Interop.AssemblyInstaller.IAssemblyCache iac = ac;
            if (iac != null)
            {
                ac = null;

                aag.ComObjects.Release(iac);
            }
        }
    }
}
