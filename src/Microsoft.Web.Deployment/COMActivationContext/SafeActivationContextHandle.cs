using System;
using System.Runtime.InteropServices;

namespace Microsoft.Web.Deployment.COMActivationContext
{
    /// <summary>
    /// An activation context made by CreateActCtxW; released with ReleaseActCtx.
    /// </summary>
    internal class SafeActivationContextHandle : SafeHandle
    {
        internal static readonly SafeActivationContextHandle InvalidHandle = new SafeActivationContextHandle();

        public SafeActivationContextHandle()
            : base(new IntPtr(-1), true)
        {
        }

        public override bool IsInvalid
        {
            get { return handle == new IntPtr(-1); }
        }

        protected override bool ReleaseHandle()
        {
            NativeMethods.ReleaseActCtx(handle);
            return true;
        }
    }
}
