using System;

namespace Operations
{
    /// <summary>
    /// Flags; None is zero, so test bits with a mask rather than by equality.
    /// </summary>
    [Flags]
    enum OperationFlags
    {
        None = 0x00,
        Primary = 0x01,
        Secondary = 0x02,
        /// <summary>
        /// The child's standard streams are pipes that the parent reads.
        /// </summary>
        RedirectStreams = 0x04,
        /// <summary>
        /// The child runs outside a job object.
        /// </summary>
        NoJobObject = 0x08,
        /// <summary>
        /// The parent waits for the child and reads its output, so its streams are redirected.
        /// </summary>
        WaitForExit = 0x10 | RedirectStreams,
        RetryOnNonZeroExitCode = 0x20,
        /// <summary>
        /// The child is the program itself, run out of process; its output is read.
        /// </summary>
        UseChildProcess = 0x40 | RedirectStreams,
    }
}
