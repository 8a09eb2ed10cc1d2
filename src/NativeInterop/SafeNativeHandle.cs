/*
 * Owns a native handle and treats zero as invalid. The handle is closed once with CloseHandle when
 * disposed or finalized, and the CloseHandle result is reported as the release outcome.
 */
using System;
using System.Runtime.InteropServices;
using yi;

namespace NativeInterop
{
    internal class SafeNativeHandle : SafeHandle
    {
        public SafeNativeHandle() : base(IntPtr.Zero, true) { }

        public SafeNativeHandle(IntPtr preexistingHandle) : base(IntPtr.Zero, true) { SetHandle(preexistingHandle); }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return yi.NativeMethods.CloseHandle(handle);
        }
    }
}
