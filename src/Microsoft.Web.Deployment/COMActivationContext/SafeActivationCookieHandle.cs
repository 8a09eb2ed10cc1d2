using System;
using System.Runtime.InteropServices;

namespace Microsoft.Web.Deployment.COMActivationContext
{
    /// <summary>
    /// The cookie of an activated context (ActivateActCtx); closing it deactivates the context.
    /// </summary>
    internal class SafeActivationCookieHandle : SafeHandle
    {
        public SafeActivationCookieHandle()
            : base(IntPtr.Zero, true)
        {
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NativeMethods.DeactivateActCtx(0, handle);
        }
    }
}
