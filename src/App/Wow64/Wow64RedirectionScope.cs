/*
 * Turns off WOW64 file system redirection, which is per thread, while a scope is open.
 * CreateRedirectionScope builds a real scope only for a 32-bit process on 64-bit Windows and
 * returns a shared no-op disposable otherwise. Disposing the scope restores the saved previous
 * state at most once, and it must happen on the same thread that created the scope.
 */
using System;
using System.Runtime.CompilerServices;
using App.Disposal;

namespace App.Wow64
{
    internal class Wow64RedirectionScope : IDisposable
    {
        private bool _redirectionDisabled;
        private IntPtr _previousState;
        /// <summary>
        /// A per-instance lock guards the flag, so concurrent Dispose calls revert the redirection
        /// only once.
        /// </summary>
        private object _syncRoot = new object();

        private Wow64RedirectionScope()
        {
            lock (_syncRoot)
            {
                // The previous state is saved in the field so that Dispose can restore it instead
                // of simply turning redirection back on.
                DisableRedirection(out _previousState);
                _redirectionDisabled = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DisableRedirection(out IntPtr previousState)
        {
            if (!Microsoft.Web.Deployment.SysWowRedirectionManager.NativeMethods.Wow64DisableWow64FsRedirection(out previousState))
            {
                lk.NativeFileApi.ThrowLastError();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RevertRedirection(IntPtr previousState)
        {
            if (!Microsoft.Web.Deployment.SysWowRedirectionManager.NativeMethods.Wow64RevertWow64FsRedirection(previousState))
            {
                lk.NativeFileApi.ThrowLastError();
            }
        }

        internal static IDisposable CreateRedirectionScope()
        {
            if (abs.RuntimeEnvironment.IsWow32OnWin64)
            {
                return new Wow64RedirectionScope();
            }
            return EmptyDisposableHolder.EmptyDisposable;
        }

        public void Dispose()
        {
            lock (_syncRoot)
            {
                if (_redirectionDisabled)
                {
                    RevertRedirection(_previousState);
                    // Clearing the flag turns every later Dispose into a no-op.
                    _redirectionDisabled = false;
                }
            }
            GC.SuppressFinalize(this);
        }
    }
}
