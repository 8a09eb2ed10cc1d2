using System;
using System.IO;
using System.Xml;

namespace VisualStudioInfo
{
    public static partial class VsProjectIdReader
    {
        private const string ProjectGuidPrefix = "ProjectGuid:";

        /// <summary>
        /// The project id a publishing IDE leaves in a web.config as a comment
        /// (&lt;!--ProjectGuid: {guid}--&gt;); null when the file holds none that parses.
        /// </summary>
        internal static Guid? ReadProjectId(Stream webConfig)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(XmlReader.Create(webConfig, XmlUtilities.XmlHelper.CreateSafeReaderSettings()));
            foreach (XmlNode node in document.SelectNodes("//comment()"))
            {
                string text = node.Value.Trim();
                Guid projectId;
                if (text.StartsWith(ProjectGuidPrefix, StringComparison.OrdinalIgnoreCase) && TryParseGuid(text.Substring(ProjectGuidPrefix.Length).Trim(), out projectId))
                {
                    return projectId;
                }
            }
            return null;
        }
    }
}
