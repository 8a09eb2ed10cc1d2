/*
 * Wraps a native handle that the runtime releases by calling CloseHandle. Zero and minus one count
 * as invalid, so they are never closed. NativeHandle exposes the raw value without reference
 * counting.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace NativeHandles
{
    internal class SafeCloseHandle : SafeHandleZeroOrMinusOneIsInvalid 
    {
        public SafeCloseHandle()
            : base(true)
        {
        }

        public SafeCloseHandle(IntPtr handle) : base(true)
        {
            this.SetHandle(handle);
        }

        public IntPtr NativeHandle
        {
            get { return this.DangerousGetHandle(); }
        }

        protected override bool ReleaseHandle()
        {
            return Microsoft.Web.Deployment.SafeIntPtrHandle.SafeNativeMethods.CloseHandle(handle);
        }
   }
}
