/*
 * Sync rule that checks a destination web.config for encrypted sections on add, update and
 * add-child, and warns about them. WrapIfWebConfig copies a matching file's stream into a
 * temporary .params file. CheckForEncryptedData loads that copy as XML, traces a warning for each
 * matched XPath and returns the item wrapped with the temp file. A null result leaves the
 * destination untouched.
 */
using System.Diagnostics;
using System.IO;
using System.Xml;
using an;
using App.Regex;
using Deployment.Resources;
using fy;
using Streams;
using SyncEngine;
using TargetAttributes;
using tg;
using ur;
using XmlUtilities;

namespace Deployment.Providers.EncryptedConfig
{
    /// <summary>
    /// Warns when a web.config file being synced contains encrypted data.
    /// </summary>
    [EnumTarget]
    internal class EncryptedConfigRule : kc.SyncRule
    {
        /// <summary>
        /// Needs a backslash before web.config at the end, so C:\site\web.config matches and
        /// C:\site\myweb.config does not.
        /// </summary>
        private const string WebConfigPattern = "\\\\web\\.config$";

        public override bool IsEnabled
        {
            get { return false; }
        }

        public override void Add(SyncContext context, SyncItem source, ref SyncItem destination, ref bool cancel)
        {
            // A null result means nothing was wrapped, so the original destination stays.
            SyncItem wrapped = WrapIfWebConfig(destination);
            if (wrapped != null)
            {
                destination = wrapped;
            }
        }

        public override void Update(SyncContext context, SyncItem source, ref SyncItem destination, ref bool cancel)
        {
            SyncItem wrapped = WrapIfWebConfig(destination);
            if (wrapped != null)
            {
                destination = wrapped;
            }
        }

        public override void AddChild(SyncContext context, SyncItem source, ref SyncItem destination, ref bool cancel)
        {
            SyncItem wrapped = WrapIfWebConfig(destination);
            if (wrapped != null)
            {
                destination = wrapped;
            }
        }

        private static SyncItem WrapIfWebConfig(SyncItem item)
        {
            SyncItem result = null;
            // Items without a stream are never wrapped.
            if (item.HasStream)
            {
                if (item.IsFile)
                {
                    // Other files return null and stay unwrapped.
                    if (RegexHelper.IsMatchSafe(item.Path, WebConfigPattern))
                    {
                        TempFile tempFile = TempFile.Create(".params", item.Context);
                        using (Stream source = item.GetStream())
                        using (Stream target = tempFile.GetWriteStream())
                        {
                            StreamHelper.CopyStream(source, target);
                        }
                        result = CheckForEncryptedData(tempFile, item);
                    }
                }
                else if (item.Provider is FallbackProvider)
                {
                    // An item from a FallbackProvider is returned as it is; other non-file items
                    // with a stream are wrapped without a temp file.
                    result = item;
                }
                else
                {
                    result = SyncRules.SyncRule.WrapElement(item, null);
                }
            }
            return result;
        }

        private static SyncItem CheckForEncryptedData(TempFile tempFile, SyncItem item)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, external resources referenced by the document are not fetched
            // during Load.
            document.XmlResolver = null;
            string[] xpaths = new string[] { "//configProtectedData", "//EncryptedData" };
            using (Stream stream = tempFile.GetFileReadStream())
            using (XmlReader reader = XmlReader.Create(stream, XmlHelper.CreateSafeReaderSettings()))
            {
                document.Load(reader);
                // Each XPath that finds nodes adds its own warning, so a file holding both element
                // kinds is reported twice.
                foreach (string xpath in xpaths)
                {
                    XmlNodeList nodes = document.SelectNodes(xpath);
                    if (nodes != null && nodes.Count > 0)
                    {
                        string message = StringFormatter.Format(StringResources.ConfigContainsEncryptedData, new object[] { item.Path });
                        item.Context.Trace(new Tracing4.TraceMessage(TraceLevel.Warning, message));
                    }
                }
            }
            // The wrapper carries the temp copy, whether or not encrypted data was found.
            return SyncRules.SyncRule.WrapElement(item, tempFile);
        }

        public override string ProviderName
        {
            get { return "WarnForEncryptedDataRule"; }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameRuleWarnForEncryptedData; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionRuleWarnForEncryptedData; }
        }

        public EncryptedConfigRule()
        {
        }
    }
}
