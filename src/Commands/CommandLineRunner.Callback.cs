namespace Commands
{
    partial class CommandLineRunner
    {
        /// <summary>
        /// Receives the process's events: its output lines, the still-running warnings and the
        /// exit code.
        /// </summary>
        Microsoft.Web.Deployment.CommandLineProcessExecutor.RaiseEventCallback _raiseEventCallback;
    }
}
