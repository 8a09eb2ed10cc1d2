using System;
using System.Security.Principal;
using System.Diagnostics;
using an;
using App.Tracing.Messages;
using Deployment.Processes;
using Deployment.Resources;
using Deployment2;
using Keys;
using NativeHandles;
using Operations;
using ProcessErrors;
using SettingTypes;
using tq;
using Tracing3;

namespace Commands
{
    /// <summary>
    /// Class that runs a command line process and reports its output and exit code.
    /// </summary>
    partial class CommandLineRunner
    {
        int[] _exitCodes;
        string _fileName;
        string _commandLine;
        string _arguments;
        string _description;
        string _workingDirectory;
        int _maxWaitCount;
        int _waitMilliseconds;
        bool _inProcActual;
        object _padLock;

        /// <summary>
        /// Initializes an instance of the CommandLineRunner.
        /// </summary>
        /// <param name="exitCodes">Array of valid exit codes for this sub processs.</param>
        /// <param name="workingDirectory">The working directory for the sub process.</param>
        public CommandLineRunner(int[] exitCodes, string fileName, string commandLine, string arguments,
            string workingDirectory, int maxWaitCount, int waitMilliseconds,
            Microsoft.Web.Deployment.CommandLineProcessExecutor.RaiseEventCallback raiseEventCallback) :
             this(exitCodes, fileName, commandLine, arguments, string.Empty, workingDirectory, maxWaitCount, waitMilliseconds, raiseEventCallback)
        {
        }

        /// <summary>
        /// Initializes an instance of the CommandLineRunner.
        /// </summary>
        /// <param name="exitCodes">Array of valid exit codes for this sub processs.</param>
        /// <param name="workingDirectory">The working directory for the sub process.</param>
        /// <param name="maxWaitCount">The wait for the process to exit will be repeated this many times.</param>
        public CommandLineRunner(int[] exitCodes, string fileName, string commandLine, string arguments,
            string description, string workingDirectory, int maxWaitCount, int waitMilliseconds,
            Microsoft.Web.Deployment.CommandLineProcessExecutor.RaiseEventCallback raiseEventCallback)
        {
            // The lock object must exist before anything reads or writes _inProc.
            _padLock = new object();

            _exitCodes = exitCodes;
            _fileName = fileName;
            _commandLine = commandLine;
            _arguments = arguments;
            _description = description;
            _workingDirectory = workingDirectory;
            _maxWaitCount = maxWaitCount;
            _waitMilliseconds = waitMilliseconds;
            _raiseEventCallback = raiseEventCallback;
        }

        /// <summary>
        /// Executes the process.
        /// </summary>
        public void RunCommand(OperationFlags flags, uint connectionFlags, uint closeAfterInactivityInSeconds)
        {
            System.Nullable<int> exitCode = null;
            // The child is started with the current thread's identity token; Resume is called only
            // after both pumps are attached, so no output is lost.
            ChildProcess process = ChildProcess.StartProcess(
                new SafeCloseHandle(WindowsIdentity.GetCurrent().Token),
                fileName, arguments, workingDirectory, flags,
                connectionFlags, closeAfterInactivityInSeconds);
            try
            {
                // Output events are forwarded only while this is true; it is set before the pumps
                // start.
                _inProc = true;
                process.StartErrorPump(new LineHandler(OnErrorDataReceived));
                process.StartOutputPump(new LineHandler(OnOutputDataReceived));
                process.Resume();
                // Waits at most maxWaitCount times waitMilliseconds, warning after each timeout;
                // when the loop runs out, the process is disposed without further waiting. A count
                // of zero or less means no wait at all.
                for (int i = 0; i < maxWaitCount; i++)
                {
                    if (process.WaitForExitOrTimeout(waitMilliseconds))
                    {
                        break;
                    }
                    // The warning gives the attempt number counted from 1, for example "2 of 5".
                    string stillRunningMessage = StringFormatter.Format(StringResources.ProcessIsStillRunning, commandLine, description, waitMilliseconds, i + 1, maxWaitCount);
                    RaiseEvent(new TraceMessage(TraceLevel.Warning, stillRunningMessage));
                }
            }
            finally
            {
                process.Dispose();
                // Clearing this first stops late pump output from being raised after disposal.
                _inProc = false;
                // ExitCode is read after Dispose; a null value means no exit code was available,
                // treated as termination below.
                exitCode = process.ExitCode;
            }

            if (exitCode.HasValue)
            {
                string exitCodeValidationErrorMessage = StringFormatter.Format(StringResources.ProcessExitedWithCode, commandLine, description, exitCode.Value);
                TraceLevel level;
                // With no valid-code list, any exit code is accepted and reported as a warning.
                if ((validExitCodes == null) || (validExitCodes.Length == 0))
                {
                    level = TraceLevel.Warning;
                }
                else
                {
                    level = TraceLevel.Info;
                    // An exit code outside the list throws, and then no exit event is raised.
                    if (!IntListSetting.ContainsValue(exitCode.Value, validExitCodes))
                    {
                        throw new Microsoft.Web.Deployment.DeploymentException(exitCodeValidationErrorMessage);
                    }
                }

                TraceEvent exitCodeTraceEvent = new ProcessExitException(level, exitCodeValidationErrorMessage, exitCode.Value);
                // Raised with always set, because _inProc is already false at this point.
                RaiseEvent(exitCodeTraceEvent, true);
                return;
            }

            // Reached only when no exit code could be read.
            throw new DeploymentErrorException(KeyCode.ProcessTerminated, StringResources.ProcessWasTerminated, commandLine, description);
        }

        /// <summary>
        /// Executes the process with no extra connection flags and no inactivity timeout.
        /// </summary>
        public void Run(OperationFlags flags)
        {
            RunCommand(flags, 0u, 0u);
        }

        void OnOutputDataReceived(string data)
        {
            RaiseEvent(new OutputTraceEvent(TraceLevel.Info, data));
        }

        void OnErrorDataReceived(string data)
        {
            RaiseEvent(new OutputTraceEvent(TraceLevel.Warning, data));
        }

        void RaiseEvent(OutputTraceEvent result)
        {
            RaiseEvent(result, false);
        }

        void RaiseEvent(TraceMessage result)
        {
            RaiseEvent(result, false);
        }

        void RaiseEvent(TraceEvent result , bool always)
        {
            // Events other than the final exit event are dropped once the process is no longer
            // marked as running.
            if (always || _inProc)
            {
                raiseEventCallback(result);
            }
        }

        /// <summary>
        /// Gets or sets whether the process is currently running.
        /// </summary>
        bool _inProc
        {
            get
            {
                lock (_padLock)
                {
                    return _inProcActual;
                }
            }
            set
            {
                lock (_padLock)
                {
                    _inProcActual = value;
                }
            }
        }

        /// <summary>
        /// Gets the array of valid exit codes for this process.
        /// </summary>
        int[] validExitCodes
        {
            get
            {
                return _exitCodes;
            }
        }

        /// <summary>
        /// Gets the file name of the file to execute for this process.
        /// </summary>
        string fileName
        {
            get
            {
                return _fileName;
            }
        }

        /// <summary>
        /// Gets the command line shown in messages about this process.
        /// </summary>
        string commandLine
        {
            get
            {
                return _commandLine;
            }
        }

        /// <summary>
        /// Gets the arguments passed to this process.
        /// </summary>
        string arguments
        {
            get
            {
                return _arguments;
            }
        }

        /// <summary>
        /// Gets the additional text shown in messages about this process.
        /// </summary>
        string description
        {
            get
            {
                return _description;
            }
        }

        /// <summary>
        /// Gets the working directory for this process.
        /// </summary>
        string workingDirectory
        {
            get
            {
                return _workingDirectory;
            }
        }

        /// <summary>
        /// Gets how many times the wait for the process to exit is repeated.
        /// </summary>
        int maxWaitCount
        {
            get
            {
                return _maxWaitCount;
            }
        }

        /// <summary>
        /// Gets the time in milliseconds of each wait for the process to exit.
        /// </summary>
        int waitMilliseconds
        {
            get
            {
                return _waitMilliseconds;
            }
        }

        /// <summary>
        /// Gets the callback that receives the events of this process.
        /// </summary>
        Microsoft.Web.Deployment.CommandLineProcessExecutor.RaiseEventCallback raiseEventCallback
        {
            get
            {
                return _raiseEventCallback;
            }
        }
    }
}
