namespace yq
{
    /// <summary>
    /// Makes the trace connection of a sync request for an in-process agent: the results are
    /// written straight into the request's response.
    /// </summary>
    internal static class ConnectionFactory
    {
        public static Deployment.Connections.TraceConnection Create(tr.ConnectionInfo connection)
        {
            return XmlTracing.XmlTraceWriter.CreateWriter(connection);
        }
    }
}
