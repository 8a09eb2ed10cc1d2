using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.XPath;

namespace en
{
    /// <summary>
    /// A settings or manifest file that does not have the expected form; the message names the
    /// file and, where the reader knows it, the line and column of the element at fault.
    /// </summary>
    [Serializable]
    public class ConfigFormatException : Microsoft.Web.Deployment.DeploymentException
    {
        public ConfigFormatException(XPathNavigator navigator, string filePath, string format, params object[] args)
            : base(Describe(navigator, filePath, an.StringFormatter.Format(format, args)))
        {
        }

        public ConfigFormatException(XPathNavigator navigator, string filePath, Exception innerException)
            : base(Describe(navigator, filePath, innerException.Message), innerException)
        {
        }

        protected ConfigFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private static string Describe(XPathNavigator navigator, string filePath, string message)
        {
            IXmlLineInfo lineInfo = navigator as IXmlLineInfo;
            if (lineInfo != null && lineInfo.HasLineInfo())
            {
                return an.StringFormatter.FormatInvariant("{0} ({1}:{2},{3})", message, filePath, lineInfo.LineNumber, lineInfo.LinePosition);
            }
            return an.StringFormatter.FormatInvariant("{0} ({1})", message, filePath);
        }
    }
}
