namespace tq
{
    /// <summary>
    /// Receives the text a child process wrote to one of its output streams, chunk by chunk.
    /// </summary>
    internal delegate void LineHandler(string text);
}
