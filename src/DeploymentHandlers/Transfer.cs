namespace DeploymentHandlers
{
    /// <summary>
    /// The ids that tie the agent's log lines of a request to the client's: the sync's request id
    /// and where the request came from.
    /// </summary>
    internal static class Transfer
    {
        internal static void GetApiCorrelationIds(wa.ProjectInfo context, out string correlationId, out string correlationSource)
        {
            correlationId = context.RequestId;
            correlationSource = context.ClientAddress;
        }
    }
}
