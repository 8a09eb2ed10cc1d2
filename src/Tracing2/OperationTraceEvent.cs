/*
 * Captures an add, delete or update as an Info-level trace event with an operation kind, a
 * provider name, a path and a message. One constructor takes these directly and builds a default
 * message from string resources when none is given. The other derives them from source and
 * destination sync items and asks the provider for the message. CollectEventData packages the
 * kind, provider name and path, but not the message.
 */
using System;
using System.Diagnostics;
using an;
using Deployment.Resources;
using fy;
using p;
using Sequences;
using SettingsBase;
using Tracing3;
using xq;

namespace Tracing2
{
    /// <summary>
    /// Represents an EventData object that indicates when the operation is single target operation - no copy or move.
    /// </summary>
    [Serializable]
    public class OperationTraceEvent : TraceEvent
    {
        private SequenceKind m_type;
        private string m_path;
        private string m_providerName;
        private string m_message;

        internal OperationTraceEvent(SequenceKind type, string message, string providerName, string path)
            : base(TraceLevel.Info)
        {
            m_type = type;
            // A null or empty path or provider name is stored as an empty string. An empty message
            // is kept, since only null triggers the default.
            m_path = string.IsNullOrEmpty(path) ? string.Empty : path;
            m_providerName = string.IsNullOrEmpty(providerName) ? string.Empty : providerName;

            if (message == null)
            {
                // CreateDefaultMessage reads m_type, m_path and m_providerName, so it must run
                // after they are set.
                m_message = CreateDefaultMessage();
                return;
            }

            m_message = message;
        }

        internal OperationTraceEvent(SequenceKind type, SyncItem sourceSettings, SyncItem destSettings)
            : base(TraceLevel.Info)
        {
            m_type = type;

            // Starts from the destination item. Later steps may replace the provider name and
            // path.
            m_path = destSettings.ProviderPath;
            m_providerName = destSettings.Provider.ProviderName;

            // May replace the destination provider name with a library name before the switch
            // below.
            SkipProviderSpecialPath(destSettings);

            SyncItem settingsForMessage = destSettings;
            // When the destination provider is a SettingsBaseType, the message is built from the
            // source item instead.
            if ((destSettings.Provider is SettingsBaseType))
            {
                settingsForMessage = sourceSettings;
            }

            switch (type)
            {
                case SequenceKind.AddFile:
                    // The add, delete and update messages use only the chosen item's path.
                    m_message = settingsForMessage.Provider.GetAddMessage(settingsForMessage.ProviderPath);
                    break;
                case SequenceKind.AddDir:
                    // AddDir takes its message, provider name and path from the source item,
                    // overriding what the destination and SkipProviderSpecialPath set above.
                    m_message = settingsForMessage.Provider.GetAddChildMessage(
                        sourceSettings.ParentProviderPath,
                        sourceSettings.ProviderPath);

                    // Some providers can be referenced by either filePath or filePathLib, so base the event data
                    // on the actual provider name, not on the action query parameter
                    m_providerName = GetProviderName(sourceSettings, destSettings);
                    m_path = sourceSettings.ProviderPath;

                    break;
                case SequenceKind.DeleteFile:
                    m_message = settingsForMessage.Provider.GetDeleteMessage(
                        settingsForMessage.ProviderPath);
                    break;
                case SequenceKind.UpdateFile:
                    m_message = settingsForMessage.Provider.GetUpdateMessage(
                        settingsForMessage.ProviderPath);
                    break;
                // Any other operation kind gets an empty message.
                default:
                    m_message = string.Empty;
                    break;
            }
        }

        private void SkipProviderSpecialPath(SyncItem destSettings)
        {
            // Some providers such as dirPath writer provider create a different path during 
            // operation that is set externally. In those special cases, the parameter passed
            // may not be the logging parameter hence skip manufacturing the logging parameter

            var filepathSettings = destSettings.Provider as ProviderEntry;
            var dirpathSettings = destSettings.Provider as ProviderFilter;
            // The ProviderEntry check comes first. Only a destination marked special gets the
            // fixed library name; otherwise the destination's own name stays.
            if (filepathSettings != null && filepathSettings.FilePathWriterSpecialPath)
            {
                m_providerName = "filePathLib";
            }
            else if ((dirpathSettings != null && dirpathSettings.DirPathWriterSpecialPath))
            {
                m_providerName = "dirPathLib";
            }
        }
        private string GetProviderName(SyncItem sourceSettings, SyncItem destSettings)
        {

            var destFilePathSettings = destSettings.Provider as ProviderEntry;
            var destDirPathSettings = destSettings.Provider as ProviderFilter;

            string providerName = sourceSettings.Provider.ProviderName;
            // Only the names filePath and dirPath are mapped, ignoring case, and either special
            // flag triggers both mappings. A source named "FILEPATH" with a ProviderFilter
            // destination marked DirPathWriterSpecialPath gives "filePathLib". A source named
            // "other" stays "other".
            if ((destFilePathSettings != null &&
                destFilePathSettings.FilePathWriterSpecialPath) || 
                (destDirPathSettings != null &&
                destDirPathSettings.DirPathWriterSpecialPath))
            {
                if (string.Equals(providerName, "filePath", StringComparison.OrdinalIgnoreCase))
                {
                    providerName = "filePathLib";
                }
                else if (string.Equals(providerName, "dirPath", StringComparison.OrdinalIgnoreCase))
                {
                    providerName = "dirPathLib";
                }
            }
            return providerName;
        }

        /// <summary>
        /// Gets the message to output informing the user of the operation being performed.
        /// </summary>
        public override string Message
        {
            get { return m_message; }
        }

        /// <summary>
        /// Gets the provider name of the destination endpoint
        /// </summary>
        public string ProviderName
        {
            get { return m_providerName; }
        }

        /// <summary>
        /// Gets the path of the destination endpoint
        /// </summary>
        public string Path
        {
            get { return m_path; }
        }

        /// <summary>
        /// Gets the kind of the operation being performed.
        /// </summary>
        public SequenceKind OperationType
        {
            get { return m_type; }
        }
    
        /// <summary>
        /// Collects data to be packaged with the event.
        /// </summary>
        protected override void CollectEventData()
        {
            // The message is not part of the packaged data.
            AddEventData("operationType", OperationType);
            AddEventData("providerName", m_providerName);
            AddEventData("path", m_path);
        }
        
        private string CreateDefaultMessage()
        {
            // The four known kinds format their resource text with the provider name and path. Any
            // other kind gives an empty string.
            switch (OperationType)
            {
                case SequenceKind.AddFile:
                    return StringFormatter.Format(StringResources.AddObjectMessage, m_providerName, m_path);
                case SequenceKind.AddDir:
                    return StringFormatter.Format(StringResources.AddChildObjectMessage, m_providerName, m_path);
                case SequenceKind.DeleteFile:
                    return StringFormatter.Format(StringResources.DeleteObjectMessage, m_providerName, m_path);
                case SequenceKind.UpdateFile:
                    return StringFormatter.Format(StringResources.UpdateObjectMessage, m_providerName, m_path);
            }
            return String.Empty;
        }
    }
}
