namespace Deployment.Processes
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.ConstrainedExecution;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Microsoft.Win32.SafeHandles;
    using NativeHandles;
    using global::Operations;
    using StreamLines;
    using NativeMethods = Microsoft.Web.Deployment.ProcessInfoWrapper.NativeMethods;
    using ProcessIdentity = Microsoft.Web.Deployment.ProcessInfoWrapper.ProcessIdentity;

    internal partial class ChildProcess : IDisposable
    {
        private SafeFileHandle jobHandle;

        private SafeCloseHandle processHandle;

        private SafeCloseHandle threadHandle;

        private NativeProcess process;

        private Stream inputStream;

        private int? exitCode;

        private StreamReader outputReader;

        private StreamReader errorReader;

        private StreamLineReader outputLines;

        private StreamLineReader errorLines;

        private ChildProcess(SafeFileHandle job, NativeMethods.STARTUPINFO startup, NativeMethods.PROCESS_INFORMATION information, SafeFileHandle input, SafeFileHandle output, SafeFileHandle error)
        {
            jobHandle = job;
            startupInfo = startup;
            processInformation = information;
            threadHandle = new SafeCloseHandle( processInformation.hThread );
            processHandle = new SafeCloseHandle( processInformation.hProcess );
            if (input != null)
            {
                inputStream = new FileStream(input, FileAccess.Write, 4096, false);
            }

            if (output != null)
            {
                outputReader = CreateReader( output );
            }

            if (error != null)
            {
                errorReader = CreateReader( error );
            }

            // The Process wrapper is used to wait for exit and read the exit code.
            process = NativeProcess.GetProcessById(processInformation.dwProcessId);
            process.EnableRaisingEvents = true;
        }

        private static StreamReader CreateReader(SafeFileHandle handle)
        {
            return new StreamReader(new FileStream(handle, FileAccess.Read, 4096, false), true);
        }

        /// <summary>
        /// Returns true only when the process has exited and both output readers have closed,
        /// waiting up to the timeout for the readers in steps of one second. Exit triggers Dispose,
        /// which releases the handles and stores the exit code.
        /// </summary>
        public bool WaitForExitOrTimeout(int timeout)
        {
            bool closed;
            NativeProcess current = process;
            if (current == null)
            {
                closed = AreStreamsClosed();
            }
            else
            {
                bool exited;
                if (current.HasExited)
                {
                    exited = true;
                }
                else
                {
                    exited = current.WaitForExit(timeout);
                }

                if (exited)
                {
                    Dispose();
                    closed = false;
                    int waited = 0;
                    while (true)
                    {
                        closed = AreStreamsClosed();
                        if (closed || waited >= timeout)
                        {
                            break;
                        }

                        Thread.Sleep(1000);
                        waited = waited + 1000;
                    }
                }
                else
                {
                    closed = false;
                }
            }

            return closed;
        }

        public int? ExitCode
        {
            get
            {
                return exitCode;
            }
        }

        public void StartOutputPump(tq.LineHandler handler)
        {
            outputLines = new StreamLineReader( outputReader,  handler );
            outputLines.ReadNext();
        }

        public void StartErrorPump(tq.LineHandler handler)
        {
            errorLines = new StreamLineReader( errorReader,  handler );
            errorLines.ReadNext();
        }

        /// <summary>
        /// Each field is set to null before it is disposed, so a repeated call does nothing. The
        /// process is ended last, after its stdin and handles are closed.
        /// </summary>
        [ReliabilityContract( Consistency.WillNotCorruptState, Cer.Success )]
        public void Dispose()
        {
            IDisposable disposable = inputStream;
            if (disposable != null)
            {
                inputStream = null;
                disposable.Dispose();
            }
            disposable = startupInfo;
            if (disposable != null)
            {
                startupInfo = null;
                disposable.Dispose();
            }
            disposable = processHandle;
            if (disposable != null)
            {
                processHandle = null;
                disposable.Dispose();
            }
            disposable = threadHandle;
            if (disposable != null)
            {
                threadHandle = null;
                disposable.Dispose();
            }
            NativeProcess current = process;
            if (current != null)
            {
                process = null;
                exitCode = TerminateProcess(jobHandle, current);
                jobHandle = null;
                current.Dispose();
            }

            GC.SuppressFinalize( this );
        }

        public void Resume()
        {
            // The process must be in the job before its first thread resumes, or it could run or
            // spawn children outside the memory and CPU limits.
            if (jobHandle != null && !NativeMethods.AssignProcessToJobObject(jobHandle, processHandle))
            {
                throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
            }

            if (threadHandle != null && !threadHandle.IsInvalid)
            {
                if (NativeMethods.ResumeThread(threadHandle) == -1)
                {
                    throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        private bool AreStreamsClosed()
        {
            // A pump that was never started counts as closed.
            if (IsReaderClosed( errorLines ))
            {
                return IsReaderClosed( outputLines );
            }

            return false;
        }

        private static int? TerminateProcess(SafeFileHandle job, NativeProcess target)
        {
            int? code = null;
            if (target != null)
            {
                try
                {
                    if (!target.HasExited)
                    {
                        // A process whose window does not accept the close request is killed, and
                        // in that case no exit code is recorded.
                        if (!target.CloseMainWindow())
                        {
                            target.Kill();
                        }
                        else
                        {
                            target.WaitForExit(Timeout.Infinite);
                            code = target.ExitCode;
                        }
                    }
                    else
                    {
                        code = target.ExitCode;
                    }
                }
                catch (InvalidOperationException)
                {
                }
                finally
                {
                    // The job handle is released even when ending the process throws.
                    if (job != null)
                    {
                        job.Dispose();
                    }
                }
            }

            return code;
        }

        private static bool IsReaderClosed(StreamLineReader reader)
        {
            bool closed;
            if (reader == null)
            {
                closed = true;
            }
            else
            {
                closed = reader.IsClosed;
            }

            return closed;
        }

        private static void CreatePipe(out SafeFileHandle readHandle, out SafeFileHandle writeHandle, NativeMethods.SECURITY_ATTRIBUTES attributes, int size)
        {
            if (!NativeMethods.CreatePipe( out readHandle, out writeHandle, attributes, size ) || readHandle.IsInvalid || writeHandle.IsInvalid)
            {
                throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
        }

        /// <summary>
        /// Creates a pipe with a child end the child can inherit and a parent end that it cannot.
        /// childReads selects which end the child gets.
        /// </summary>
        private static void CreateInheritablePipe(out SafeFileHandle parentHandle, out SafeFileHandle childHandle, bool childReads)
        {
            NativeMethods.SECURITY_ATTRIBUTES attributes = new NativeMethods.SECURITY_ATTRIBUTES();
            attributes.bInheritHandle = true;
            SafeFileHandle inheritableHandle = null;
            try
            {
                if (childReads)
                {
                    CreatePipe( out childHandle, out inheritableHandle, attributes, 0 );
                }
                else
                {
                    CreatePipe( out inheritableHandle, out childHandle, attributes, 0 );
                }

                // The inheritable parent end is replaced by a non-inheritable duplicate. Option 2
                // keeps the same access rights. This stops the child from holding the parent's
                // end, which would keep the pipe open after the parent closes it.
                if (!NativeMethods.DuplicateHandle(new SafeFileHandle(NativeMethods.GetCurrentProcess(), true), inheritableHandle, new SafeFileHandle(NativeMethods.GetCurrentProcess(), true), out parentHandle, 0, false, 2))
                {
                    throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
            }
            finally
            {
                if (inheritableHandle != null && !inheritableHandle.IsInvalid)
                {
                    inheritableHandle.Close();
                }
            }
        }

        private static SafeCloseHandle DuplicatePrimaryToken(SafeHandle token, NativeMethods.SECURITY_ATTRIBUTES attributes)
        {
            SafeCloseHandle primaryToken = default( SafeCloseHandle );
            if (!NativeMethods.DuplicateTokenEx(token, 268435456, attributes, 1, 1, out primaryToken))
            {
                throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
            }

            return primaryToken;
        }

        private static SafeFileHandle CreateJobObject(uint memoryLimitMb, uint cpuRatePercent)
        {
            SafeFileHandle job = null;
            bool succeeded = false;
            try
            {
                IntPtr handle = NativeMethods.CreateJobObject((NativeMethods.SECURITY_ATTRIBUTES) null, null);
                if (handle == IntPtr.Zero)
                {
                    ThrowOnFailure( false );
                }

                job = new SafeFileHandle( handle, true );
                NativeMethods.JOBOBJECT_EXTENDED_LIMIT_INFORMATION limits = new NativeMethods.JOBOBJECT_EXTENDED_LIMIT_INFORMATION();
                // This flag is set first. When a memory limit is given, the plain assignment below
                // replaces it instead of adding to it.
                limits.BasicLimitInformation.LimitFlags = NativeMethods.LimitFlags.JobObjectLimitDieOnUnhandledException;
                if (memoryLimitMb > 0)
                {
                    limits.BasicLimitInformation.LimitFlags = NativeMethods.LimitFlags.JobObjectLimitJobMemory;
                    ref NativeMethods.LimitFlags flags = ref limits.BasicLimitInformation.LimitFlags;
                    flags = flags | NativeMethods.LimitFlags.JobObjectLimitProcessMemory;
                    // The limit is given in megabytes and stored in bytes, for example 512 becomes
                    // 536870912. The multiplication is done in 64 bits, so values of 4096 or more
                    // do not wrap around.
                    limits.JobMemoryLimit = new IntPtr(memoryLimitMb * 1048576L);
                    limits.ProcessMemoryLimit = new IntPtr(memoryLimitMb * 1048576L);
                }

                if (cpuRatePercent > 0 && rf.FeatureToggles.IsCpuRateControlEnabled)
                {
                    NativeMethods.JOBOBJECT_CPU_RATE_CONTROL_INFORMATION cpuRate = new NativeMethods.JOBOBJECT_CPU_RATE_CONTROL_INFORMATION();
                    cpuRate.ControlFlags = NativeMethods.ControlFlags.JOB_OBJECT_CPU_RATE_CONTROL_ENABLE;
                    cpuRate.ControlFlags = cpuRate.ControlFlags | NativeMethods.ControlFlags.JOB_OBJECT_CPU_RATE_CONTROL_HARD_CAP;
                    // Values above 100 are capped at 100. The rate is given in hundredths of a
                    // percent, so 50 becomes 5000.
                    if (cpuRatePercent > 100)
                    {
                        cpuRatePercent = 100;
                    }

                    cpuRate.CpuRate = (int) cpuRatePercent*100;
                    int cpuRateSize = Marshal.SizeOf( cpuRate );
                    ThrowOnFailure( NativeMethods.SetInformationJobObject( job, NativeMethods.JobObjectInfoType.JobObjectCpuRateControlInformation, cpuRate, cpuRateSize ) );
                }

                int limitsSize = Marshal.SizeOf( limits );
                ThrowOnFailure( NativeMethods.SetInformationJobObject( job, NativeMethods.JobObjectInfoType.JobObjectExtendedLimitInformation, limits, limitsSize ) );
                succeeded = true;
            }
            finally
            {
                // When any step fails the job is closed, so the caller never receives a partly
                // configured job.
                if (!succeeded && job != null)
                {
                    job.Dispose();
                    job = null;
                }
            }

            return job;
        }

        private static void ThrowOnFailure(bool result)
        {
            if (!result)
            {
                throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
        }

        /// <summary>
        /// Starts the process suspended, with its standard streams redirected when requested. It
        /// runs under the given token unless this code is running as a process. Resume must be
        /// called for it to run.
        /// </summary>
        public static ChildProcess StartProcess(SafeHandle userToken, string applicationName, string commandLine, string currentDirectory, OperationFlags flags, uint memoryLimitMb, uint cpuRatePercent)
        {
            bool redirectStreams = (flags & OperationFlags.RedirectStreams) == OperationFlags.RedirectStreams;
            bool skipJobObject = (flags & OperationFlags.NoJobObject) == OperationFlags.NoJobObject;
            SafeFileHandle outputHandle = null;
            SafeFileHandle errorHandle = null;
            SafeFileHandle inputHandle = null;
            SafeFileHandle job = null;
            NativeMethods.PROCESS_INFORMATION information = new NativeMethods.PROCESS_INFORMATION();
            NativeMethods.STARTUPINFO startup = new NativeMethods.STARTUPINFO();
            bool started = false;
            try
            {
                if (redirectStreams)
                {
                    // Uses the standard handles set in STARTUPINFO.
                    startup.dwFlags = 256;
                    CreateInheritablePipe( out inputHandle, out startup.hStdInput, true );
                    CreateInheritablePipe( out outputHandle, out startup.hStdOutput, false );
                    CreateInheritablePipe( out errorHandle, out startup.hStdError, false );
                }

                int creationFlags = 134218756;
                if (!skipJobObject)
                {
                    job = CreateJobObject( memoryLimitMb, cpuRatePercent );
                }

                if (ProcessIdentity.RunningAsProcess())
                {
                    ThrowOnFailure( NativeMethods.CreateProcess( applicationName, commandLine, (NativeMethods.SECURITY_ATTRIBUTES) null, (NativeMethods.SECURITY_ATTRIBUTES) null, true, creationFlags, IntPtr.Zero, currentDirectory, startup, information ) );
                }
                else
                {
                    NativeMethods.SECURITY_ATTRIBUTES tokenAttributes = new NativeMethods.SECURITY_ATTRIBUTES();
                    SafeCloseHandle primaryToken = DuplicatePrimaryToken( userToken, tokenAttributes );
                    try
                    {
                        ThrowOnFailure( NativeMethods.CreateProcessAsUser( primaryToken, applicationName, commandLine, (NativeMethods.SECURITY_ATTRIBUTES) null, (NativeMethods.SECURITY_ATTRIBUTES) null, true, creationFlags, IntPtr.Zero, currentDirectory, startup, information ) );
                    }
                    finally
                    {
                        if (primaryToken != null)
                        {
                            primaryToken.Dispose();
                        }
                    }
                }

                started = true;
            }
            finally
            {
                // On failure every handle created so far is released. Once the process has
                // started, the new ChildProcess takes ownership of them.
                if (!started)
                {
                    if (startup != null)
                    {
                        startup.Dispose();
                    }

                    if (job != null)
                    {
                        job.Dispose();
                    }

                    if (inputHandle != null)
                    {
                        inputHandle.Dispose();
                    }

                    if (outputHandle != null)
                    {
                        outputHandle.Dispose();
                    }

                    if (errorHandle != null)
                    {
                        errorHandle.Dispose();
                    }
                }
            }

            return new ChildProcess( job, startup, information, inputHandle, outputHandle, errorHandle );
        }
    }
}
