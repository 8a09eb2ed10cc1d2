using Microsoft.Win32.SafeHandles;

namespace Microsoft.Web.Deployment.COMActivationContext
{
    /// <summary>
    /// The cookie of an activated context; closing it deactivates the context (DeactivateActCtx).
    /// </summary>
    internal sealed class SafeActivationCookieHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeActivationCookieHandle()
            : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return NativeMethods.DeactivateActCtx(0, handle);
        }
    }
}
