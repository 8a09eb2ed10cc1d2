using System;
using NativeHandles;

namespace Deployment.Processes
{
    using NativeMethods = Microsoft.Web.Deployment.ProcessInfoWrapper.NativeMethods;

    /// <summary>
    /// A started child process seen through its process handle: whether it has exited, waiting
    /// for it, its exit code, ending it. Used in place of System.Diagnostics.Process, which under
    /// Mono cannot wait on a child that Mono itself did not start.
    /// </summary>
    internal class NativeProcess : IDisposable
    {
        /// <summary>
        /// SYNCHRONIZE | PROCESS_QUERY_INFORMATION | PROCESS_TERMINATE.
        /// </summary>
        private const int WaitQueryTerminate = 0x00100000 | 0x0400 | 0x0001;

        private const int WaitObject0 = 0;

        private readonly SafeCloseHandle _handle;

        private NativeProcess(SafeCloseHandle handle)
        {
            _handle = handle;
        }

        public static NativeProcess GetProcessById(int processId)
        {
            IntPtr handle = NativeMethods.OpenProcess(WaitQueryTerminate, false, processId);
            if (handle == IntPtr.Zero)
            {
                throw new ArgumentException(processId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return new NativeProcess(new SafeCloseHandle(handle));
        }

        /// <summary>
        /// Kept for the caller's set; the exit is found by waiting, not through an event.
        /// </summary>
        public bool EnableRaisingEvents { get; set; }

        public bool HasExited
        {
            get { return WaitForExit(0); }
        }

        public bool WaitForExit(int milliseconds)
        {
            return NativeMethods.WaitForSingleObject(_handle, milliseconds) == WaitObject0;
        }

        public int ExitCode
        {
            get
            {
                int exitCode = 0;
                if (!HasExited || !NativeMethods.GetExitCodeProcess(_handle, out exitCode))
                {
                    throw new InvalidOperationException();
                }
                return exitCode;
            }
        }

        /// <summary>
        /// The children are started without a window (CREATE_NO_WINDOW), so there is no window to
        /// ask to close.
        /// </summary>
        public bool CloseMainWindow()
        {
            return false;
        }

        public void Kill()
        {
            NativeMethods.TerminateProcess(_handle, -1);
        }

        public void Dispose()
        {
            _handle.Dispose();
        }
    }
}
