using System;
using System.Security.Principal;

namespace mp
{
    /// <summary>
    /// The identity work runs under.
    /// </summary>
    internal static class IdentityProvider
    {
        /// <summary>
        /// Runs what follows as the process itself rather than as the user the thread impersonates,
        /// until the scope is disposed; where the thread impersonates no one, the scope is empty.
        /// </summary>
        public static IDisposable RevertToSelf()
        {
            if (WindowsIdentityAvailable && WindowsIdentity.GetCurrent(true) != null)
            {
                return WindowsIdentity.Impersonate(IntPtr.Zero);
            }
            return App.Disposal.EmptyDisposableHolder.EmptyDisposable;
        }

        private static bool WindowsIdentityAvailable
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }
    }
}
