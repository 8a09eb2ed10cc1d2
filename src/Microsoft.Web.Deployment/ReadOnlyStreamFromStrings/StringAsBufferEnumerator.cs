using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Web.Deployment.ReadOnlyStreamFromStrings
{
    /// <summary>
    /// Turns a sequence of strings into UTF-8 buffers, one per string, the separator written
    /// before each string but the first, so the buffers read in order give the strings joined by
    /// the separator. The strings' enumerator stays its owner's to dispose.
    /// </summary>
    internal class StringAsBufferEnumerator : IDisposable
    {
        private IEnumerator<string> strings;
        private string separator;
        private bool started;
        private byte[] current;

        public StringAsBufferEnumerator(IEnumerator<string> strings, string separator)
        {
            this.strings = strings;
            this.separator = separator;
        }

        public byte[] Current
        {
            get { return current; }
        }

        public bool MoveNext()
        {
            if (!strings.MoveNext())
            {
                current = null;
                return false;
            }
            string text = (started ? separator : string.Empty) + strings.Current;
            started = true;
            current = Encoding.UTF8.GetBytes(text);
            return true;
        }

        public void Dispose()
        {
            current = null;
        }
    }
}
