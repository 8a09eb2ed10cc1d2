using System.IO;

namespace zw
{
    /// <summary>
    /// The content of a file after a transform (a web.config encrypted or decrypted), held in
    /// memory and read from its start.
    /// </summary>
    internal class TransformedStream : MemoryStream
    {
        internal TransformedStream(byte[] content)
            : base(content, false)
        {
        }
    }
}
