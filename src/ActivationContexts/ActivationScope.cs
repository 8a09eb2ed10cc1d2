/*
 * Wraps a Windows activation context built from the manifest path passed to the constructor.
 * Activate fills an ACTCTX structure, creates the context with CreateActCtxW and activates it,
 * keeping the returned cookie. Deactivate and Dispose close the cookie and then the context
 * handle. Deactivate does nothing until Activate has produced a valid handle.
 */
namespace ActivationContexts
{
    using System;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using Microsoft.Web.Deployment.COMActivationContext;

    internal class ActivationScope: IDisposable
    {
        private string assemblyFile;
        private NativeMethods.ACTCTX actCtx;
        /// <summary>
        /// Starts as the invalid handle, so Deactivate returns at once if Activate never ran or
        /// CreateActCtxW failed.
        /// </summary>
        private SafeActivationContextHandle handle = SafeActivationContextHandle.InvalidHandle;
        private SafeActivationCookieHandle cookie;

        public ActivationScope(string assemblyFile)
        {
            this.assemblyFile = assemblyFile;
        }

        public void Activate()
        {
            // The Win32 API requires cbSize to be set to the marshaled structure size before the
            // call.
            this.actCtx.cbSize = Marshal.SizeOf(typeof(NativeMethods.ACTCTX));
            this.actCtx.lpSource = this.assemblyFile;
            this.handle = NativeMethods.CreateActCtxW(ref this.actCtx);

            if (this.handle.IsInvalid)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            if (!NativeMethods.ActivateActCtx(this.handle, out this.cookie))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        public void Deactivate()
        {
            if (this.handle.IsInvalid)
            {
                return;
            }

            // The cookie is closed before the context handle, the reverse of the order in which
            // Activate obtained them.
            this.cookie.Close();
            this.handle.Close();
        }

        public void Dispose()
        {
            this.Deactivate();
            GC.SuppressFinalize(this);
        }
    }
}
