namespace Deployment.Processes
{
    using NativeMethods = Microsoft.Web.Deployment.ProcessInfoWrapper.NativeMethods;

    internal partial class ChildProcess
    {
        /// <summary>
        /// Holds the child's ends of the standard stream pipes until Dispose closes them.
        /// </summary>
        private NativeMethods.STARTUPINFO startupInfo;

        private NativeMethods.PROCESS_INFORMATION processInformation;
    }
}
