namespace oy
{
    /// <summary>
    /// One message of the results an in-process agent queues for its client: XML text to write,
    /// or a flush.
    /// </summary>
    internal class ResultMessage
    {
        public ResultMessage(ub.ResultMessageKind kind, string text)
        {
            Kind = kind;
            Text = text;
        }

        public ub.ResultMessageKind Kind { get; private set; }

        public string Text { get; private set; }
    }
}
