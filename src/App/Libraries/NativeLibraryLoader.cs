using System;
using System.Runtime.InteropServices;
using Deployment.Resources;
using lk;
using xe;

namespace App.Libraries
{
    internal static class NativeLibraryLoader
    {
        public static IntPtr LoadNativeLibrary(string path)
        {
            IntPtr handle = NativeFileApi.LoadLibraryW(path);
            if (handle == IntPtr.Zero)
            {
                // The last Win32 error is read right after the failed load so no other call can
                // overwrite it.
                throw new DeploymentBaseException(Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()), StringResources.FailedToLoadLibrary, new object[] { path });
            }
            return handle;
        }
    }
}
