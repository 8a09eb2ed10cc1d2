using System;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.Web.Deployment.COMActivationContext
{
    /// <summary>
    /// An activation context; closing it releases the context (ReleaseActCtx). CreateActCtxW gives
    /// INVALID_HANDLE_VALUE (-1) on failure.
    /// </summary>
    internal sealed class SafeActivationContextHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeActivationContextHandle()
            : base(true)
        {
        }

        private SafeActivationContextHandle(IntPtr handle)
            : base(true)
        {
            SetHandle(handle);
        }

        /// <summary>
        /// A handle that holds no context.
        /// </summary>
        internal static SafeActivationContextHandle InvalidHandle
        {
            get { return new SafeActivationContextHandle(new IntPtr(-1)); }
        }

        protected override bool ReleaseHandle()
        {
            NativeMethods.ReleaseActCtx(handle);
            return true;
        }
    }
}
