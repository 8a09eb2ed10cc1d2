using System.Collections.Generic;
using System.IO;
using Access;
using aab;
using Deployment.Session;
using tn;

namespace App.Streams
{
    internal abstract class EnumeratorStreamBase : App.SqlScripts.SqlScriptProviderBase
    {
        /// <summary>
        /// The enumerator is owned by this object and is disposed once in Dispose; the stream
        /// adapter reads from the same enumerator, so only one stream can consume the lines.
        /// </summary>
        private IEnumerator<string> _lines;
        private string _separator;

        protected EnumeratorStreamBase(DeploymentContext context, IEnumerable<string> lines, string separator) : base(context)
        {
            _lines = lines.GetEnumerator();
            _separator = separator;
        }

        public override void GetAttributes(AttributeWriter writer)
        {
        }

        public override AccessFlags EntryFlags
        {
            get { return AccessFlags.HasStream; }
        }

        public override long Size
        {
            // Length is reported as zero because the content is produced lazily and its size is
            // not known in advance.
            get { return 0L; }
        }

        public override Stream GetStream()
        {
            return new StringStreamAdapter(_lines, _separator);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (_lines != null)
                {
                    _lines.Dispose();
                    _lines = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
