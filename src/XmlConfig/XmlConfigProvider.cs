using System;
using System.IO;
using Access;
using Deployment.Session;

namespace XmlConfig
{
    /// <summary>
    /// One object given whole by its maker rather than read from a store: its path, the time it
    /// was last written and its content as a stream. It reports the time as its lastWriteTime
    /// attribute and hands out a copy of the content each time it is asked.
    /// </summary>
    internal class XmlConfigProvider : acp.ProviderBase
    {
        internal const string XmlConfigName = "xmlConfig";

        private readonly string _path;
        private readonly DateTime _lastWriteTime;
        private readonly Stream _content;

        internal XmlConfigProvider(DeploymentContext context, string path, DateTime lastWriteTime, Stream content)
            : base(context)
        {
            _path = path;
            _lastWriteTime = lastWriteTime;
            _content = content;
        }

        public override string ProviderName
        {
            get { return XmlConfigName; }
        }

        public override string Path
        {
            get { return _path; }
        }

        public override AccessFlags EntryFlags
        {
            get { return AccessFlags.HasStream; }
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            writer.Add(new nb.AttributeData("lastWriteTime", _lastWriteTime));
        }

        public override Stream GetStream()
        {
            MemoryStream copy = new MemoryStream();
            _content.Position = 0;
            _content.CopyTo(copy);
            copy.Position = 0;
            return copy;
        }

        public override void Dispose()
        {
            _content.Dispose();
        }
    }
}
