/*
 * Saves an XmlDocument to a fixed path when committed. CommitChanges ignores the archive options
 * and writes the whole document, and Dispose only suppresses finalization.
 */
using System;
using System.Xml;

namespace mw
{
    internal class XmlDocumentCommitter : Services.CommitOps.ArchiveSessionBase, IDisposable
    {
        private XmlDocument document;
        private string filePath;

        public XmlDocumentCommitter(XmlDocument document, string filePath)
        {
            this.document = document;
            this.filePath = filePath;
        }

        public void CommitChanges(abn.ArchiveOptions archive)
        {
            document.Save(filePath);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
