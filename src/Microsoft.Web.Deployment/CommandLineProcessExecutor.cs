namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// Names the callback through which a command line process hands its events (output lines,
    /// warnings, its exit code) to the provider that started it.
    /// </summary>
    internal static class CommandLineProcessExecutor
    {
        internal delegate void RaiseEventCallback(Tracing3.TraceEvent traceEvent);
    }
}
