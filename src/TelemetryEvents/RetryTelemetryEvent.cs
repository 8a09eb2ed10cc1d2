/*
 * Warning-level trace event describing one retry of a deployment operation. Both constructors pass
 * through Set, the second taking the provider name and path from a SyncItem.
 */
using an;
using Deployment.Resources;
using fy;
using Sequences;
using Tracing3;

namespace TelemetryEvents
{
    internal class RetryTelemetryEvent : TraceEvent
    {
        private SequenceKind _operationType;
        private string _providerName;
        private string _relativePath;
        private int _retryAttempt;
        private int _retryCount;
        private string _originalMessage;

        internal RetryTelemetryEvent(string originalMessage, SequenceKind operationType,
            string providerName, string relativePath, int retryAttempt, int retryCount)
            : base(System.Diagnostics.TraceLevel.Warning)
        {
            Set(originalMessage, operationType, providerName, relativePath, retryAttempt, retryCount);
        }

        internal RetryTelemetryEvent(string originalMessage, SequenceKind operationType, SyncItem source, int retryAttempt, int retryCount)
            : base(System.Diagnostics.TraceLevel.Warning)
        {
            Set(originalMessage, operationType, source.Name, source.Path, retryAttempt, retryCount);
        }

        private void Set(string originalMessage, SequenceKind operationType, string providerName, string relativePath, int retryAttempt, int retryCount)
        {
            _originalMessage = originalMessage;
            _operationType = operationType;
            _providerName = providerName;
            _relativePath = relativePath;
            _retryAttempt = retryAttempt;
            _retryCount = retryCount;
        }

        public override string Message
        {
            get
            {
                // The message formats all six values in this order, so the resource string's
                // placeholders have to follow the same order.
                return StringFormatter.Format(StringResources.DeploymentRetryMessage, new object[] { _originalMessage, _operationType, _providerName, _relativePath, _retryAttempt, _retryCount });
            }
        }

        /// <summary>
        /// Only four fields go into the event data; the provider name and relative path appear in
        /// Message alone.
        /// </summary>
        protected override void CollectEventData()
        {
            AddEventData("originalMessage", _originalMessage);
            AddEventData("operationType", _operationType);
            AddEventData("retryAttempt", _retryAttempt);
            AddEventData("retryCount", _retryCount);
        }
    }
}
