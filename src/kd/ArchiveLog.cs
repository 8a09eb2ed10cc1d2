namespace kd
{
    /// <summary>
    /// Where an archive session logs what went wrong without failing: the trace of the sync's
    /// side it writes for.
    /// </summary>
    internal class ArchiveLog
    {
        private readonly Deployment.Session.DeploymentContext _context;

        internal ArchiveLog(Deployment.Session.DeploymentContext context)
        {
            _context = context;
        }

        public void Log(Tracing3.TraceEvent traceEvent)
        {
            _context.Trace(traceEvent);
        }
    }
}
